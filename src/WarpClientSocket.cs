/*
 * Wraps one IPv4 TCP socket. Connect always builds a fresh socket and waits at most a second.
 * Close shuts the socket down and drops it, so isConnected turns false and Receive then returns
 * null.
 */
using System;
using System.Net.Sockets;

/// <summary>
/// The TCP connection to the game server. Receive never blocks: it returns what has arrived (maybe
/// nothing), or null once the server has closed the connection.
/// </summary>
public class WarpClientSocket
{
    private Socket socket;

    public bool isConnected
    {
        get { return socket != null && socket.Connected; }
    }

    public bool Connect(string host, int port)
    {
        try
        {
            socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            // NoDelay turns off Nagle's algorithm, so small messages go out at once.
            socket.NoDelay = true;
            IAsyncResult result = socket.BeginConnect(host, port, null, null);
            // The connect is capped at one second; on a timeout or any exception the socket is
            // closed and false is returned.
            if (!result.AsyncWaitHandle.WaitOne(1000))
            {
                Close();
                return false;
            }
            socket.EndConnect(result);
            return true;
        }
        catch (Exception)
        {
            Close();
            return false;
        }
    }

    public byte[] Receive()
    {
        if (!isConnected)
        {
            return null;
        }
        // A socket that polls readable with nothing available has been closed by the peer, and
        // that case is returned as null.
        if (socket.Poll(0, SelectMode.SelectRead) && socket.Available == 0)
        {
            return null;
        }
        byte[] buffer = new byte[socket.Available];
        // With nothing arrived, Available is 0 and an empty array comes back without calling
        // Receive; a short read is copied into an array of just the bytes read.
        int count = buffer.Length > 0 ? socket.Receive(buffer) : 0;
        if (count == buffer.Length)
        {
            return buffer;
        }
        byte[] read = new byte[count];
        Array.Copy(buffer, read, count);
        return read;
    }

    public void Send(byte[] data)
    {
        socket.Send(data);
    }

    public void Close()
    {
        if (socket == null)
        {
            return;
        }
        try
        {
            if (socket.Connected)
            {
                socket.Shutdown(SocketShutdown.Both);
            }
        }
        catch (Exception)
        {
        }
        socket.Close();
        socket = null;
    }
}
