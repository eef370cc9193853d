/*
 * Settings dialog that loads values from hsServer into its controls and writes each edit straight
 * back. Each handler validates the input, saves it with hsServer.UpdateAppConfig, updates the
 * matching hsServer field and, for window options, applies it to hsServer.mainWindow at once.
 * Invalid text restores the previous value. Registration uses the same eleven-round hash check as
 * winRegiser, but also saves the code and hides hsServer.tb.
 */
using RemoteControlPlayer.Mode;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RemoteControlPlayer
{
    /// <summary>
    /// winSetting.xaml 的交互逻辑
    /// </summary>
    public partial class winSetting : Window
    {
        public winSetting()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Setting IsChecked raises cb_Checked or cb_Unchecked when it changes the box's
                // state, so loading can re-run the autorun call and the config write.
                if (hsServer.AutoRun == "1")
                {
                    cb.IsChecked = true;
                }
                else
                {
                    cb.IsChecked = false;
                }

                tbTCPPort.Text = hsServer.TcpPort.ToString();

                // The same applies to cbTopmost: a change fires the Topmost handlers, which
                // reapply Topmost to the main window and rewrite the config.
                if (hsServer.Top=="1")
                {
                    cbTopmost.IsChecked = true;
                }
                else
                {
                    cbTopmost.IsChecked = false;
                }

                tbWindowX.Text = hsServer.X.ToString();
                tbWindowY.Text = hsServer.Y.ToString();
                tbWindowWidth.Text = hsServer.Width.ToString();
                tbWindowHeight.Text = hsServer.Height.ToString();

                tbPcCode.Text = hsServer.GetSystemDiskNo();
                tbCode.Text = hsServer.activationCode;
                // When already registered, the code box is locked and the button disabled, so
                // btnOk_Click can only run on an unregistered machine.
                if (hsServer.VerifyRegister())
                {
                    tbCode.IsReadOnly = true;
                    btnOk.Content = "已注册";
                    btnOk.IsEnabled = false;
                }
                else
                {
                    tbCode.IsReadOnly = false;
                    btnOk.Content = "注册";
                    btnOk.IsEnabled = true;
                }
            }
            catch (Exception err)
            {
                // Any failure while loading, including from GetSystemDiskNo or VerifyRegister, is
                // shown as a message, and the fields after the failing step keep their XAML
                // values.
                MessageBox.Show(err.Message);
            }
        }

        private void tbTCPPort_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // int.Parse throws on text such as "abc" or "99999999999", which sends control to
                // the catch, while a parsed 70000 fails the 1–65535 range check; both paths
                // restore the text from hsServer.TcpPort.
                int CurrentPort = int.Parse(tbTCPPort.Text);
                if (CurrentPort >= 1 && CurrentPort <= 65535)
                {
                    // The config is written before the field, so if UpdateAppConfig throws,
                    // hsServer.TcpPort keeps its old value and the box is reset to it.
                    hsServer.UpdateAppConfig("TcpPort", CurrentPort.ToString());
                    hsServer.TcpPort = CurrentPort;
                }
                else
                {
                    MessageBox.Show("端口号范围：1-65535");
                    tbTCPPort.Text = hsServer.TcpPort.ToString();
                }
            }
            catch (Exception err)
            {
                MessageBox.Show("端口号错误！");
                tbTCPPort.Text = hsServer.TcpPort.ToString();
            }
        }

        private void cb_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Passes the location of the assembly that defines the main window's type to
                // RegeditHelper.AutoRun under the name "RemoteControlPlayer". The config and
                // AutoRun change only if that call succeeds.
                string ExePath = hsServer.mainWindow.GetType().Assembly.Location;
                 RegeditHelper.AutoRun("RemoteControlPlayer", ExePath);
                hsServer.UpdateAppConfig("AutoRun", "1");
                hsServer.AutoRun = "1";
            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message);
                return;
            }
        }
        private void cb_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Removes the entry under the same name used in cb_Checked; on failure the config
                // keeps "1".
                RegeditHelper.RemoveAutoRun("RemoteControlPlayer");
                hsServer.UpdateAppConfig("AutoRun", "0");
                hsServer.AutoRun = "0";
            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message);
                return;
            }
        }


        /// <summary>
        /// Moving focus to tbxn takes it from whichever text box was being edited, so that box's
        /// LostFocus handler validates and applies its value.
        /// </summary>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            tbxn.Focus();
        }

        private void cbTopmost_Checked(object sender, RoutedEventArgs e)
        {
            // Applied to the main window at once; the config key is "Topmost" while the field is
            // hsServer.Top.
            hsServer.mainWindow.Topmost = true;
            hsServer.UpdateAppConfig("Topmost", "1");
            hsServer.Top = "1";
        }

        private void cbTopmost_Unchecked(object sender, RoutedEventArgs e)
        {
            hsServer.mainWindow.Topmost = false;
            hsServer.UpdateAppConfig("Topmost", "0");
            hsServer.Top = "0";
        }

        private void tbWindowX_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                int CurrentvalX = int.Parse(tbWindowX.Text);
                // Only a negative X is rejected, and a rejected or unparsable entry is restored
                // from mainWindow.Left, not from hsServer.X.
                if (CurrentvalX>=0)
                {
                    hsServer.UpdateAppConfig("X", CurrentvalX.ToString());
                    hsServer.X = CurrentvalX;
                    hsServer.mainWindow.Left = CurrentvalX;
                }
                else
                {
                    MessageBox.Show("X值范围大于等于0");
                    tbWindowX.Text = hsServer.mainWindow.Left.ToString();
                }
            }
            catch (Exception err)
            {
                MessageBox.Show("X值错误！");
                tbWindowX.Text = hsServer.mainWindow.Left.ToString();
            }
        }

        private void tbWindowY_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                int CurrentvalY = int.Parse(tbWindowY.Text);
                // Follows the same rule as X: a negative Y is rejected and the text is restored
                // from mainWindow.Top.
                if (CurrentvalY >= 0)
                {
                    hsServer.UpdateAppConfig("Y", CurrentvalY.ToString());
                    hsServer.Y = CurrentvalY;
                    hsServer.mainWindow.Top = CurrentvalY;
                }
                else
                {
                    MessageBox.Show("Y值范围大于等于0");
                    tbWindowY.Text = hsServer.mainWindow.Top.ToString();
                }
            }
            catch (Exception err)
            {
                MessageBox.Show("Y值错误！");
                tbWindowY.Text = hsServer.mainWindow.Top.ToString();
            }
        }

        private void tbWindowWidth_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                int CurrentvalWidth = int.Parse(tbWindowWidth.Text);
                // Width must lie within hsServer.MinWidth to MaxWidth inclusive. For example, with
                // limits of 200 and 800, entering 900 shows "宽值范围：200-800" and restores the text
                // from mainWindow.Width.
                if (CurrentvalWidth >= hsServer.MinWidth && CurrentvalWidth <= hsServer.MaxWidth)
                {
                    hsServer.UpdateAppConfig("Width", CurrentvalWidth.ToString());
                    hsServer.Width = CurrentvalWidth;
                    hsServer.mainWindow.Width = CurrentvalWidth;
                }
                else
                {
                    MessageBox.Show("宽值范围：" + hsServer.MinWidth.ToString()+"-"+hsServer.MaxWidth.ToString());
                    tbWindowWidth.Text = hsServer.mainWindow.Width.ToString();
                }
            }
            catch (Exception err)
            {
                MessageBox.Show("宽值错误！");
                tbWindowWidth.Text = hsServer.mainWindow.Width.ToString();
            }
        }

        private void tbWindowHeight_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                int CurrentvalHeight = int.Parse(tbWindowHeight.Text);
                // Height uses the same inclusive check against hsServer.MinHeight and MaxHeight,
                // and restores the text from mainWindow.Height on failure.
                if (CurrentvalHeight >= hsServer.MinHeight && CurrentvalHeight<=hsServer.MaxHeight)
                {
                    hsServer.UpdateAppConfig("Height", CurrentvalHeight.ToString());
                    hsServer.Height = CurrentvalHeight;
                    hsServer.mainWindow.Height = CurrentvalHeight;
                }
                else
                {
                    MessageBox.Show("高值范围：" + hsServer.MinHeight.ToString() + "-" + hsServer.MaxHeight.ToString());
                    tbWindowHeight.Text = hsServer.mainWindow.Height.ToString();
                }
            }
            catch (Exception err)
            {
                MessageBox.Show("高值错误！");
                tbWindowHeight.Text = hsServer.mainWindow.Height.ToString();
            }
        }

        /// <summary>
        /// Works like Grid_MouseDown but focuses tbxn2, so the text box being edited runs its
        /// LostFocus handler.
        /// </summary>
        private void Grid_MouseDown_1(object sender, MouseButtonEventArgs e)
        {
            tbxn2.Focus();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            string strFind = this.tbPcCode.Text;
            for (int i = 0; i < 11; i++)
            {
                strFind = hsServer.MD5Encrypt32(strFind);
            }
            // Takes the 16 characters at index 11 of the hash after eleven rounds; Substring
            // throws if that hash is shorter than 27 characters.
            if (strFind.Substring(11, 16) == tbCode.Text)
            {
                hsServer.activationCode = tbCode.Text;
                hsServer.UpdateAppConfig("activationCode", tbCode.Text);
                MessageBox.Show("注册成功！");
                btnOk.IsEnabled = false;
                btnOk.Content = "已注册";
                tbCode.IsReadOnly = true;
                //去掉提示
                hsServer.tb.Visibility = Visibility.Collapsed;
            }
            else
            {
                MessageBox.Show("注册码错误！");
            }
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
    }
}
