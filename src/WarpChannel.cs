/// <summary>
/// The one channel to the game server. A connect made while logging in sends the pending login; a
/// reconnect made while recovering leaves the relogin to the keep-alive answer.
/// </summary>
public class WarpChannel
{
    public static WarpChannel Channel = new WarpChannel();

    public bool isConnected;

    public WarpClientSocket client_socket;

    private bool Open()
    {
        if (client_socket != null)
        {
            client_socket.Close();
        }
        client_socket = new WarpClientSocket();
        isConnected = client_socket.Connect(WarpConfig.host, WarpConfig.port);
        return isConnected;
    }

    public void socket_connect()
    {
        if (Open())
        {
            TemplateWarpClient._wc.connectionState = (int)WarpConnectionState.CONNECTED;
            TemplateWarpRequestBuilder.onLogin(false);
        }
    }

    public void socket_recovering(bool flag)
    {
        if (flag)
        {
            Open();
        }
    }

    public void socket_recv()
    {
        if (client_socket == null)
        {
            return;
        }
        byte[] data = client_socket.Receive();
        if (data == null)
        {
            TemplateWarpClient._wc.serverCloseSocket();
        }
        else if (data.Length > 0)
        {
            TemplateWarpClient._wc.ResponseData(data);
        }
    }

    public void socket_send(byte[] data)
    {
        client_socket.Send(data);
    }

    public void socket_close()
    {
        if (client_socket != null)
        {
            client_socket.Close();
        }
        isConnected = false;
    }

    public void socket_disconnect()
    {
        socket_close();
    }
}
