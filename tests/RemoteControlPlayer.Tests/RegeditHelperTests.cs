/*
 * Uses the current user's real Run key. It adds a value, reads it back, removes it, and removes it
 * again to show that deleting a missing value does not throw.
 */
using Microsoft.Win32;
using RemoteControlPlayer.Mode;
using Xunit;

namespace RemoteControlPlayer.Tests
{
    public class RegeditHelperTests
    {
        private const string Name = "RemoteControlPlayer.Tests";

        private static object RunValue()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run"))
            {
                // OpenSubKey gives null when the key is missing, which counts here as no value.
                return key == null ? null : key.GetValue(Name);
            }
        }

        [Fact]
        public void AutoRunAddsTheRunEntryAndRemoveAutoRunTakesItAwayEvenTwice()
        {
            RegeditHelper.AutoRun(Name, @"C:\Player\RemoteControlPlayer.exe");
            Assert.Equal(@"C:\Player\RemoteControlPlayer.exe", RunValue());

            RegeditHelper.RemoveAutoRun(Name);
            Assert.Null(RunValue());
            // 启动时 AutoRun 不为 1 就删除，没有这一项时不应抛异常
            RegeditHelper.RemoveAutoRun(Name);
        }
    }
}
