using System.Net;
using System.Net.Sockets;
using RemoteControlPlayer.Mode;
using Xunit;

namespace RemoteControlPlayer.Tests
{
    public class MyServerSocketTests
    {
        private static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        [Fact]
        public void OpenServerAcceptsConnectionsAndCloseServerDropsThemAndStopsListening()
        {
            int port = FreePort();
            MyServerSocket server = new MyServerSocket();
            server.OpenServer(port);
            TcpClient client = new TcpClient();
            client.Connect(IPAddress.Loopback, port);
            NetworkStream stream = client.GetStream();
            stream.ReadTimeout = 5000;

            server.CloseServer();

            // 服务端关闭连接后读到 0 字节，新的连接被拒绝
            Assert.Equal(0, stream.Read(new byte[16], 0, 16));
            Assert.Throws<SocketException>(() => new TcpClient().Connect(IPAddress.Loopback, port));
            client.Close();
        }
    }
}
