/*
 * Checks TemplateWarpClient's wire framing against a raw TcpListener on loopback, with no
 * GameServer started. The constructor makes the client connect by sending a login, accepts that
 * socket as peer and drains the login frame, so each test starts on an empty stream. Tests either
 * write requests through TemplateWarpRequestBuilder and read them with ReadAvailable, or send
 * hand-built response frames with Response and Map and step the game until the client's callbacks
 * fire.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// TemplateWarpClient against a bare socket on this machine: the request frame it writes and how it
    /// reads frames that arrive together or in pieces.
    /// </summary>
    public class FrameTests : IDisposable
    {
        /// <summary>
        /// Harness(false) resets engine and game state without a server. Listening on port 0 lets
        /// the system choose a free port, which the client is then pointed at.
        /// </summary>
        readonly Harness game = new Harness(false);
        readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        Socket peer;

        public FrameTests()
        {
            listener.Start();
            WarpConfig.port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new GameObject("TemplateWarpClient").AddComponent<TemplateWarpClient>().recieveDelay = 0f;
            // After one Step, AcceptSocket blocks until the client has connected. Its login frame
            // is then read off and dropped.
            TemplateWarpRequestBuilder.login(new loginRequest { username = "a", password = "b" }, (int)LoginType.USER_PASS);
            game.Step();
            peer = listener.AcceptSocket();
            ReadAvailable();
        }

        byte[] ReadAvailable()
        {
            // Sleeps 50 ms of real time, then takes whatever bytes are waiting, possibly none.
            // Anything still in transit is left for a later read.
            System.Threading.Thread.Sleep(50);
            byte[] buffer = new byte[peer.Available];
            peer.Receive(buffer);
            return buffer;
        }

        static byte[] Response(int requestType, int result, byte[] payload)
        {
            // The length is sent as 4 bytes, most significant first when BitConverter is
            // little-endian. The header is 1, type, result, 0, 3, so the payload starts at byte 9.
            byte[] size = BitConverter.GetBytes(payload.Length).Reverse().ToArray();
            return new byte[] { 1, (byte)requestType, (byte)result, 0, 3 }.Concat(size).Concat(payload).ToArray();
        }

        static byte[] Map(string json) { return MessagePack.MessagePackSerializer.ConvertFromJson(json); }

        [Fact]
        public void RequestFrameFollowsTheDocumentedLayout()
        {
            WarpConfig.session_id = 0x01020304;
            TemplateWarpRequestBuilder.getUserInfo(new userRequest { userId = 7 });
            byte[] frame = ReadAvailable();
            byte[] json = System.Text.Encoding.UTF8.GetBytes("{\"userId\":7}");
            // The request payload is the JSON text packed as one MessagePack fixstr: the byte 0xa0
            // | length (0xac for these 12 bytes), then the text.
            byte[] payload = new byte[] { (byte)(0xa0 | json.Length) }.Concat(json).ToArray();
            // Expected layout: 0, the request type, the session id big-endian (0x01020304 as 1, 2,
            // 3, 4), four zero bytes, 0, 3, then a 4-byte length whose last byte alone is nonzero
            // here.
            byte[] expected = new byte[] { 0, (byte)WarpRequestTypeCode.GET_USER_INFO, 1, 2, 3, 4, 0, 0, 0, 0, 0, 3, 0, 0, 0, (byte)payload.Length }
                .Concat(payload).ToArray();
            Assert.Equal(expected, frame);
        }

        [Fact]
        public void TwoFramesInOneReadAreBothDispatchedAndASplitFrameOnceWhole()
        {
            int signOuts = 0;
            RootUserInfo info = null;
            int infos = 0;
            TemplateWarpClient._wc.onSignOutDone = status => signOuts++;
            TemplateWarpClient._wc.onGetUserInfoDone = (status, data) => { infos++; info = data; };

            byte[] two = Response(4, 0, Map("{}")).Concat(Response(4, 0, Map("{}"))).ToArray();
            peer.Send(two);
            game.Until(() => signOuts == 2, 2f, "two sign-out answers");

            byte[] whole = Response(5, 0, Map("{\"user\":{\"id\":42,\"displayName\":\"Lan\"},\"mobile\":\"0901\"}"));
            // Twelve bytes are the 9-byte header plus 3 payload bytes, so five steps must not
            // dispatch anything. The rest then completes the frame, which must be dispatched
            // exactly once.
            peer.Send(whole.Take(12).ToArray());
            for (int i = 0; i < 5; i++) game.Step();
            Assert.Equal(0, infos);
            peer.Send(whole.Skip(12).ToArray());
            game.Until(() => infos == 1, 2f, "the user info answer");
            for (int i = 0; i < 5; i++) game.Step();
            Assert.Equal(1, infos);
            Assert.Equal(42, info.user.id);
            Assert.Equal("Lan", info.user.displayName);
            Assert.Equal("0901", info.mobile);
            Assert.Equal(2, signOuts);
        }

        [Fact]
        public void AFrameWhoseHandlerThrowsIsConsumedAndTheNextFramesAreRead()
        {
            int signOuts = 0;
            // The first handler call throws, yet the second frame of the same read is still
            // handled, and so is a later frame. The final count shows none is repeated.
            TemplateWarpClient._wc.onSignOutDone = status => { if (++signOuts == 1) throw new InvalidOperationException(); };
            peer.Send(Response(4, 0, Map("{}")).Concat(Response(4, 0, Map("{}"))).ToArray());
            game.Until(() => signOuts == 2, 2f, "the frame after the one whose handler threw");
            peer.Send(Response(4, 0, Map("{}")));
            game.Until(() => signOuts == 3, 2f, "a later frame");
            for (int i = 0; i < 5; i++) game.Step();
            Assert.Equal(3, signOuts);
        }

        [Fact]
        public void AfterRecoveryDropsTheBufferTheReLoginsAnswerIsRead()
        {
            int signOuts = 0;
            TemplateWarpClient._wc.onSignOutDone = status => signOuts++;
            // A connectionState of 4 is the recovery this test covers. A keep-alive answer then
            // arrives in one read with a sign-out answer, recovery ends at state 0, and the next
            // frame written is AUTH (type at byte 1).
            TemplateWarpClient._wc.connectionState = 4;
            peer.Send(Response((int)WarpRequestTypeCode.SEND_KEEP_ALIVE, 0, Map("{}")).Concat(Response(4, 0, Map("{}"))).ToArray());
            game.Until(() => TemplateWarpClient._wc.connectionState == 0, 2f, "the end of recovery");
            Assert.Equal((byte)WarpRequestTypeCode.AUTH, ReadAvailable()[1]);

            // The sign-out answer that shared the keep-alive's read never reaches onSignOutDone,
            // while the AUTH answer that follows sets session_id to 99.
            peer.Send(Response((int)WarpRequestTypeCode.AUTH, 0, Map("{\"sessionid\":99}")));
            game.Until(() => WarpConfig.session_id == 99, 2f, "the re-login's answer");
            Assert.Equal(0, signOuts);
        }

        public void Dispose()
        {
            if (peer != null) peer.Close();
            listener.Stop();
            game.Dispose();
        }
    }
}
