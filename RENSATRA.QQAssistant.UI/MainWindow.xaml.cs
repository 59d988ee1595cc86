using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using RENSATRA.QQAssistant.Core.Service;
using RENSATRA.QQAssistant.UI.Control;

namespace RENSATRA.QQAssistant.UI
{
    /// <summary>
    /// A hidden window that holds the tray icon and its menu, and shows the heartbeat's NoAccess
    /// notices as balloons.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            // The window is never shown, so the icon is created here rather than on Loaded.
            Tray.ForceCreate(false);
            UserService.NoAccess += UserService_NoAccess;
        }

        private void UserService_NoAccess(string kehuNick, long kehuQQ, string kefuName, string kefuNum)
        {
            // Raised on the heartbeat's thread; the balloon is built on the UI thread.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (ShareService.Config.PlaySound)
                {
                    ShareService.PlaySound();
                }
                Tray.ShowCustomBalloon(new NoAccessBalloonTip(kehuNick, kehuQQ, kefuName, kefuNum), PopupAnimation.Slide, 8000);
            }));
        }

        private void Setting_Click(object sender, RoutedEventArgs e)
        {
            new SettingWindow().Show();
        }

        private void About_Click(object sender, RoutedEventArgs e)
        {
            new AboutWindow().Show();
        }

        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            Tray.Dispose();
            Application.Current.Shutdown();
        }
    }
}
