/*
 * Turns starting at logon on or off by writing or deleting a named value under the current user's
 * Run key, which Windows reads at logon to launch programs. Both methods open the key with
 * CreateSubKey, so the key is created if it is absent.
 */
using Microsoft.Win32;

namespace RemoteControlPlayer.Mode
{
    /// <summary>
    /// 开机启动：当前用户注册表 Run 项下的值
    /// </summary>
    public static class RegeditHelper
    {
        private const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";

        /// <summary>
        /// 加入开机启动
        /// </summary>
        public static void AutoRun(string name, string path)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RunKey))
            {
                key.SetValue(name, path);
            }
        }

        /// <summary>
        /// 取消开机启动，没有这一项时什么也不做
        /// </summary>
        public static void RemoveAutoRun(string name)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RunKey))
            {
                key.DeleteValue(name, false);
            }
        }
    }
}
