/*
 * Starts a server on a free loopback port, connects a client, and polls the private clients list
 * through reflection until the connection is accepted. It then closes the server and expects the
 * client's read to return 0 bytes and a new connection to be refused with SocketException.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using RemoteControlPlayer.Mode;
using Xunit;

namespace RemoteControlPlayer.Tests
{
    public class MyServerSocketTests
    {
        private static int FreePort()
        {
            // Port 0 lets the OS pick a free port. The probe is stopped so the server can bind to
            // that port.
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
            // With a timeout, a read that never ends fails the test with an IOException instead of
            // hanging.
            stream.ReadTimeout = 5000;

            // 等服务端接受了这个连接再关闭，否则还在队列里的连接会被重置
            List<TcpClient> clients = (List<TcpClient>)typeof(MyServerSocket)
                .GetField("clients", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(server);
            Stopwatch watch = Stopwatch.StartNew();
            while (true)
            {
                // Checks every 10 ms, for up to 5 seconds.
                lock (clients) if (clients.Count == 1) break;
                Assert.True(watch.ElapsedMilliseconds < 5000, "服务端没有接受连接");
                Thread.Sleep(10);
            }
            server.CloseServer();

            // 服务端关闭连接后读到 0 字节，新的连接被拒绝
            Assert.Equal(0, stream.Read(new byte[16], 0, 16));
            // With the listener stopped, nothing answers on the port, so the connect is refused.
            Assert.Throws<SocketException>(() => new TcpClient().Connect(IPAddress.Loopback, port));
            client.Close();
        }
    }
}
