using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace RemoteControlPlayer.Mode
{
    /// <summary>
    /// UDP组播：中控在组里发 search，播放器回复自己的TCP端口，中控由此找到播放器
    /// </summary>
    public class UdpMulticast
    {
        public static string GroupAddress = "239.0.0.100";
        public static int GroupPort = 8801;

        private UdpClient udpClient;

        /// <summary>
        /// 加入组播组，在后台线程应答搜索
        /// </summary>
        public void JoinMulticastGroup()
        {
            udpClient = new UdpClient(GroupPort);
            udpClient.JoinMulticastGroup(IPAddress.Parse(GroupAddress));
            Thread thread = new Thread(Receive);
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// 离开组播组并关闭
        /// </summary>
        public void RemoveMulticastGroup()
        {
            udpClient.DropMulticastGroup(IPAddress.Parse(GroupAddress));
            udpClient.Close();
        }

        private void Receive()
        {
            try
            {
                while (true)
                {
                    IPEndPoint remote = new IPEndPoint(IPAddress.Any, 0);
                    byte[] data = udpClient.Receive(ref remote);
                    // Trim lets "search\r\n" match. Any other payload is ignored.
                    if (Encoding.UTF8.GetString(data).Trim() == "search")
                    {
                        // The port is read at reply time and sent as decimal text, so port 5000
                        // goes out as the four bytes of "5000".
                        byte[] answer = Encoding.UTF8.GetBytes(hsServer.TcpPort.ToString());
                        udpClient.Send(answer, answer.Length, remote);
                    }
                }
            }
            catch (Exception)
            {
                //RemoveMulticastGroup 关闭了连接
            }
        }
    }
}
