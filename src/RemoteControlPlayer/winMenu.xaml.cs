/*
 * Holds eight VLC players on one window and starts or stops them together, pairing player i with
 * hsServer.listVideos[i].
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace RemoteControlPlayer
{
    /// <summary>
    /// winMenu.xaml 的交互逻辑
    /// </summary>
    public partial class winMenu : Window
    {
        List<Meta.Vlc.Wpf.VlcPlayer> listVlcPlayers = new List<Meta.Vlc.Wpf.VlcPlayer>();

        public winMenu()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The list is filled only on Loaded, so PlayAll and StopAll do nothing if called
            // before the window has loaded.
            listVlcPlayers.Add(Player1);
            listVlcPlayers.Add(Player2);
            listVlcPlayers.Add(Player3);
            listVlcPlayers.Add(Player4);
            listVlcPlayers.Add(Player5);
            listVlcPlayers.Add(Player6);
            listVlcPlayers.Add(Player7);
            listVlcPlayers.Add(Player8);
        }
        public void PlayAll()
        {
            try
            {
                // An exception on any player, such as listVideos having fewer than eight entries,
                // leaves the loop and is swallowed, so players after that index are not started.
                for (int i = 0; i < listVlcPlayers.Count; i++)
                {
                    listVlcPlayers[i].LoadMedia(hsServer.listVideos[i]);
                    listVlcPlayers[i].Play();
                }
            }
            catch (Exception) { }
        }
        public void StopAll()
        {
            try
            {
                for (int i = 0; i < listVlcPlayers.Count; i++)
                {
                    listVlcPlayers[i].Stop();
                }
            }
            catch (Exception) { }
        }
    }
}
