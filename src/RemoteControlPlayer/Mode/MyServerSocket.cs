/*
 * Receives remote-control commands over TCP. One background thread accepts connections, and each
 * connection gets its own background reading thread. Every chunk read is decoded as UTF-8 and
 * handed, through the dispatcher captured in OpenServer, to Respond, which applies a short lockout
 * before calling Commands.CommandsMenu; the reply text is then written back on the same
 * connection. The clients list lets CloseServer close connections that are still open, and
 * OpenServer has to run before CloseServer.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Threading;

namespace RemoteControlPlayer.Mode
{
    /// <summary>
    /// TCP服务：接收中控发来的命令，在界面线程执行并回复结果
    /// </summary>
    public class MyServerSocket
    {
        private TcpListener listener;
        private Dispatcher dispatcher;
        /// <summary>
        /// Touched by the accept thread, every reading thread and CloseServer, always under a lock
        /// on the list itself.
        /// </summary>
        private List<TcpClient> clients = new List<TcpClient>();

        /// <summary>
        /// 在所有地址的 port 端口监听。须在界面线程调用，命令在这个线程上执行
        /// </summary>
        public void OpenServer(int port)
        {
            // Commands run on the thread that called OpenServer, since they change WPF controls.
            dispatcher = Dispatcher.CurrentDispatcher;
            listener = new TcpListener(IPAddress.Any, port);
            listener.Start();
            StartThread(Accept, listener);
        }

        /// <summary>
        /// 停止监听，断开所有连接
        /// </summary>
        public void CloseServer()
        {
            listener.Stop();
            lock (clients)
            {
                foreach (TcpClient client in clients) client.Close();
                clients.Clear();
            }
        }

        private static void StartThread(ParameterizedThreadStart start, object state)
        {
            Thread thread = new Thread(start);
            thread.IsBackground = true;
            thread.Start(state);
        }

        private void Accept(object state)
        {
            TcpListener server = (TcpListener)state;
            try
            {
                while (true)
                {
                    // Blocks until a client connects. After listener.Stop it throws, which ends
                    // the loop.
                    TcpClient client = server.AcceptTcpClient();
                    lock (clients) clients.Add(client);
                    StartThread(Receive, client);
                }
            }
            catch (Exception)
            {
                //CloseServer 停止了监听
            }
        }

        /// <summary>
        /// 每次收到的一段数据就是一条命令
        /// </summary>
        private void Receive(object state)
        {
            TcpClient client = (TcpClient)state;
            // One read is one command, so two commands arriving in the same read are treated as
            // one string, and a command longer than 1024 bytes is split.
            byte[] buffer = new byte[1024];
            try
            {
                NetworkStream stream = client.GetStream();
                int count;
                while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    string command = Encoding.UTF8.GetString(buffer, 0, count).Trim();
                    // Invoke blocks this thread until the UI thread has run Respond, so replies on
                    // a connection come back in order.
                    string answer = (string)dispatcher.Invoke(new Func<string, string>(Respond), command);
                    byte[] data = Encoding.UTF8.GetBytes(answer);
                    stream.Write(data, 0, data.Length);
                }
            }
            catch (Exception)
            {
                //连接断开
            }
            // Reached whether the peer closed the connection (Read returned 0) or an exception
            // ended the loop.
            lock (clients) clients.Remove(client);
            client.Close();
        }

        /// <summary>
        /// 上一条命令不到200毫秒时丢弃这条命令
        /// </summary>
        private static string Respond(string command)
        {
            // The first command clears isRespose and starts resposeTime. Until isRespose is true
            // again, every command gets the error reply without running.
            if (!hsServer.isRespose) return Commands.ReturnError;
            hsServer.isRespose = false;
            hsServer.resposeTime.Start();
            return Commands.CommandsMenu(command);
        }
    }
}
