/*
 * Shows the login form filled from UserService.Config and logs in through UserService.Login. On
 * success it writes the form's choices back to that config and closes with DialogResult true. A
 * failed status is shown from the Messages table, and the window stays open for another try. With
 * AutoLogin on and a saved password that is not blank, Loaded presses the login button itself.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RENSATRA.QQAssistant.Core.Service;
using RENSATRA.QQAssistant.Core.Util;

namespace RENSATRA.QQAssistant.UI
{
    /// <summary>
    /// Logs the user in. DialogResult is true only after a successful login; the choices are kept
    /// in UserService.Config, which App saves.
    /// </summary>
    public partial class LoginWindow : Window
    {
        /// <summary>
        /// The same messages that App shows when a relogin fails.
        /// </summary>
        private static readonly Dictionary<UserLoginStatus, string> Messages = new Dictionary<UserLoginStatus, string>
        {
            { UserLoginStatus.AccountExpress, "您的账号已过期！！！\n若想继续使用，请联系客服充值。" },
            { UserLoginStatus.Casenumber, "检测到您尚未登录绑定的QQ。\n请登录绑定的QQ后再登录本软件。" },
            { UserLoginStatus.EmptyPassword, "密码为空" },
            { UserLoginStatus.Lock, "同一帐号同一时间只能一人登录！！！\n如果您上次异常退出程序，请1-2分钟后尝试重新登录。" },
            { UserLoginStatus.NetworkError, "登录超时，请检查您的网络是否正常！" },
            { UserLoginStatus.NotDefined, "未知错误！" },
            { UserLoginStatus.NullUserName, "用户名为空！" },
            { UserLoginStatus.NullUserNameOrNullPassword, "用户名或密码为空！" },
            { UserLoginStatus.UserOrPassError, "用户名或密码错误！" }
        };

        public LoginWindow()
        {
            InitializeComponent();
            UserNameBox.Text = UserService.Config.UserName;
            SavePasswordCheck.IsChecked = UserService.Config.SavePassword;
            AutoLoginCheck.IsChecked = UserService.Config.AutoLogin;
            if (UserService.Config.SavePassword)
            {
                // A stored password is filled in only while SavePassword is on.
                PasswordInput.Password = UserService.Config.Password;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // All three conditions are required, so AutoLogin without a saved password still waits
            // for the user.
            if (UserService.Config.AutoLogin && UserService.Config.SavePassword && !string.IsNullOrWhiteSpace(UserService.Config.Password))
            {
                LoginButton_Click(LoginButton, e);
            }
        }

        private void LoginButton_Click(object sender, RoutedEventArgs e)
        {
            UserLoginStatus status = UserService.Login(UserNameBox.Text, PasswordInput.Password);
            if (status != UserLoginStatus.OK)
            {
                // Casenumber, EmptyPassword and NullUserName show as information; the rest,
                // including NullUserNameOrNullPassword, show as errors.
                bool information = status == UserLoginStatus.Casenumber || status == UserLoginStatus.EmptyPassword || status == UserLoginStatus.NullUserName;
                // Messages holds every status but OK, and Login returns only defined statuses, so
                // this lookup always finds a text.
                MsgBox.Show(information ? MsgBoxType.Information : MsgBoxType.Error, this, Messages[status]);
                return;
            }
            UserService.Config.UserName = UserNameBox.Text;
            UserService.Config.Password = PasswordInput.Password;
            UserService.Config.SavePassword = SavePasswordCheck.IsChecked == true;
            UserService.Config.AutoLogin = AutoLoginCheck.IsChecked == true;
            // Setting DialogResult closes the window when it was opened with ShowDialog.
            DialogResult = true;
        }

        private void Link_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Each link TextBlock carries its address in Tag.
            WinHttpRequest.OpenLink((sender as TextBlock).Tag);
        }
    }
}
