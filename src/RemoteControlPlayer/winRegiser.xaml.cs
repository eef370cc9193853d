/*
 * Registration dialog that accepts the entered code only if it matches a slice of the machine code
 * hashed eleven times with hsServer.MD5Encrypt32.
 */
using System.Windows;
using System.Windows.Controls;

namespace RemoteControlPlayer
{
    /// <summary>
    /// winRegiser.xaml 的交互逻辑
    /// </summary>
    public partial class winRegiser : Window
    {
        public winRegiser()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            tbPcCode.Text = hsServer.GetSystemDiskNo();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            string strFind = this.tbPcCode.Text;
            for (int i = 0; i < 11; i++)
            {
                strFind = hsServer.MD5Encrypt32(strFind);
            }
            // Compares the 16 characters at indices 11 to 26 of the final hash, and Substring
            // throws if the hash is shorter than 27 characters. Setting DialogResult closes the
            // dialog when it was opened with ShowDialog.
            if (strFind.Substring(11, 16) == tbCode.Text)
            {
                hsServer.activationCode = tbCode.Text;
                MessageBox.Show("注册成功,软件将进入后台运行！");
                this.DialogResult = true;
            }
            else
            {
                MessageBox.Show("注册码错误！");
            }
        }

        private void btnUnOk_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
