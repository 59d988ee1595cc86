/*
 * Shows the About window: OK closes it, and repeated clicks on the app name toggle debug mode,
 * writing the IsDebugMode setting to the saved app config and flipping DebugService.IsDebugging
 * for the running session.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RENSATRA.QQAssistant.Core;
using RENSATRA.QQAssistant.Core.Service;
using RENSATRA.QQAssistant.Core.Util;

namespace RENSATRA.QQAssistant.UI
{
    /// <summary>
    /// AboutWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Counts clicks since the last toggle; as an instance field it starts at zero each time a
        /// new About window opens.
        /// </summary>
        int ClickCount;

        private void AppName_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Fires on the 16th click: the first 15 only raise ClickCount from 0 to 15.
            if (ClickCount >= 15)
            {
                if (DebugService.IsDebugging)
                {
                    // The setting is saved as well as the runtime flag changed, so the choice
                    // outlasts this session.
                    AppCfgService.SetAppConfigSetting("IsDebugMode", "False");
                    AppCfgService.SaveAppConfig();
                    DebugService.IsDebugging = false;
                    MsgBox.Show(MsgBoxType.OK, this, "已关闭调试模式");
                }
                else
                {
                    AppCfgService.SetAppConfigSetting("IsDebugMode", "True");
                    AppCfgService.SaveAppConfig();
                    DebugService.IsDebugging = true;
                    MsgBox.Show(MsgBoxType.OK, this, "已开启调试模式");
                }
                ClickCount = 0;
                return;
            }
            ClickCount++;
        }
    }
}
