/*
 * Holds process-wide static state: references to main-window controls used by Commands, settings
 * read from the config file, the media path lists that commands number from 1 (play_1 is
 * listVideos[0]), and the timers. It also checks activation: the system drive's volume serial
 * number, written as 8 hex digits, is hashed with MD5 eleven times and part of the result is
 * compared with activationCode. UpdateAppConfig writes settings back.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Controls;
using System.Windows.Threading;
using QuateDex.ucControl;
using RemoteControlPlayer.Mode;

namespace RemoteControlPlayer
{
    /// <summary>
    /// 全局状态：配置、主窗口的控件、媒体列表和计时器
    /// </summary>
    public static class hsServer
    {
        //主窗口和它交给命令用的控件
        public static MainWindow mainWindow;
        /// <summary>
        /// These stay null until the main window assigns them, and Commands uses them without null
        /// checks.
        /// </summary>
        public static Grid gridPlayer;
        public static Grid gridImage;
        public static TextBlock tb;
        public static TextBlock videoTitle;
        public static StackPanel spClose;
        public static StackPanel spControl;
        public static ucRepeatButton btnKJ;
        public static ucRepeatButton btnKT;
        public static ucRepeatButton btnSingle;
        public static ucRepeatButton btnOrder;
        public static Meta.Vlc.Wpf.VlcPlayer _vp;
        public static Meta.Vlc.Wpf.VlcPlayer audioPlayer;
        public static Image image;

        //配置文件中的设置
        public static string activationCode;
        public static string AutoRun;
        public static int TcpPort;
        public static int X;
        public static int Y;
        public static int Width;
        public static int Height;
        public static string Top;

        //窗口宽高的范围
        public static int MinWidth = 100;
        public static int MaxWidth = 7680;
        public static int MinHeight = 100;
        public static int MaxHeight = 4320;

        //视频、音频、图片、PPT文件
        public static List<string> listVideos = new List<string>();
        public static List<string> listAudios = new List<string>();
        public static List<string> listImages = new List<string>();
        public static List<string> listPPTs = new List<string>();

        /// <summary>
        /// 5秒不动鼠标隐藏控制栏
        /// </summary>
        public static DispatcherTimer MouseTimer = new DispatcherTimer();
        /// <summary>
        /// 收到命令后200毫秒内不再响应
        /// </summary>
        public static DispatcherTimer resposeTime = new DispatcherTimer();
        /// <summary>
        /// True means the next command is accepted. MyServerSocket.Respond sets it to false.
        /// </summary>
        public static bool isRespose = true;

        public static UdpMulticast udpMulticast;

        /// <summary>
        /// 32位MD5（UTF-8，小写十六进制）
        /// </summary>
        public static string MD5Encrypt32(string s)
        {
            using (MD5 md5 = MD5.Create())
            {
                StringBuilder sb = new StringBuilder();
                foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(s)))
                {
                    // "x2" keeps leading zeros, so byte 10 becomes "0a" and the result is always
                    // 32 characters.
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// SetLastError lets GetSystemDiskNo read the error code through Marshal.GetLastWin32Error
        /// when the call fails.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool GetVolumeInformation(string rootPathName, StringBuilder volumeNameBuffer, int volumeNameSize,
            out uint volumeSerialNumber, out uint maximumComponentLength, out uint fileSystemFlags,
            StringBuilder fileSystemNameBuffer, int fileSystemNameSize);

        /// <summary>
        /// 机器码：系统盘的卷序列号
        /// </summary>
        public static string GetSystemDiskNo()
        {
            uint serial, maxLength, flags;
            // "C:\Windows\system32" gives "C:\". The name buffers are null with size 0 because
            // only the serial number is needed.
            string root = Path.GetPathRoot(Environment.SystemDirectory);
            if (!GetVolumeInformation(root, null, 0, out serial, out maxLength, out flags, null, 0))
            {
                throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
            }
            // Uppercase, zero-padded to 8 digits: 0x1A2B3C becomes "001A2B3C". VerifyRegister
            // hashes this exact text.
            return serial.ToString("X8");
        }

        /// <summary>
        /// 注册码是否与本机机器码相符：机器码经11次MD5后，从第11位起取16位
        /// </summary>
        public static bool VerifyRegister()
        {
            try
            {
                string strFind = GetSystemDiskNo();
                // Each round hashes the 32-character hex text of the previous round.
                for (int i = 0; i < 11; i++)
                {
                    strFind = MD5Encrypt32(strFind);
                }
                // Compares characters 11 through 26 of the final hash. A failed volume query also
                // gives false.
                return strFind.Substring(11, 16) == activationCode;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 把设置写入程序的配置文件，并刷新让 ConfigurationManager 读到新值
        /// </summary>
        public static void UpdateAppConfig(string key, string value)
        {
            // None opens the configuration file of the running executable. A missing key is added,
            // and an existing one is overwritten.
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            if (config.AppSettings.Settings[key] == null)
            {
                config.AppSettings.Settings.Add(key, value);
            }
            else
            {
                config.AppSettings.Settings[key].Value = value;
            }
            config.Save(ConfigurationSaveMode.Modified);
            // Without the refresh, ConfigurationManager.AppSettings would keep returning the value
            // cached before the save.
            ConfigurationManager.RefreshSection("appSettings");
        }
    }
}
