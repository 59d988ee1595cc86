/*
 * Boots the WPF application. The constructor sets fonts for old systems, routes both
 * unhandled-exception paths to ExceptionWindow and claims a named mutex, so a second copy shows a
 * notice and quits. Startup then reads the debug and autorun flags, creates directories, runs the
 * install-location, hosts, clock and update checks, and registers the theme images and string
 * resources. It then requires the component dialog and after it the login dialog to succeed,
 * shutting down if either does not. Only after login are services started; Exit stops them again,
 * and a logout raised from any thread is moved to the UI thread, explained to the user and ends
 * the app.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using RENSATRA.QQAssistant.Core;
using RENSATRA.QQAssistant.Core.Service;
using System.Windows.Media.Imaging;
using System.IO;
using System.Threading;
using RENSATRA.QQAssistant.Core.Util;
using System.Net.NetworkInformation;
using System.Windows.Threading;
using RENSATRA.QQAssistant.UI;
using System.Diagnostics;
using Microsoft.Win32;
using System.Security.Principal;
using RENSATRA.QQAssistant.Core.Util.ThreadTask;

namespace RENSATRA.QQAssistant.Startup
{
    public partial class App : Application
    {
        /// <summary>
        /// Static so the named mutex stays referenced for the whole process; while it exists, later
        /// launches get isNewMutex as false.
        /// </summary>
        private static Mutex mutexApp;

        public App()
        {
            // A major version below 6 means a system older than Vista. There, text elements and
            // text blocks default to SimSun at size 13 through a metadata override, so every WPF
            // text in the app picks it up.
            if (Environment.OSVersion.Version.Major < 6)
            {
                TextElement.FontFamilyProperty.OverrideMetadata(typeof(TextElement), new FrameworkPropertyMetadata(new System.Windows.Media.FontFamily("SimSun")));
                TextElement.FontSizeProperty.OverrideMetadata(typeof(TextElement), new FrameworkPropertyMetadata(13.0));
                TextBlock.FontFamilyProperty.OverrideMetadata(typeof(TextBlock), new FrameworkPropertyMetadata(new System.Windows.Media.FontFamily("SimSun")));
                TextBlock.FontSizeProperty.OverrideMetadata(typeof(TextBlock), new FrameworkPropertyMetadata(13.0));
            }
            // Prepares rendering for the WinForms dialogs used later, such as the save dialog in
            // ExceptionWindow. SetCompatibleTextRenderingDefault must run before the first
            // WinForms window is created.
            System.Windows.Forms.Application.EnableVisualStyles();
            System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
            // The AppDomain handler sees exceptions from any thread. The dispatcher handler sees
            // only UI-thread exceptions, but it can mark them handled.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(AppDomain_UnhandledException);
            Current.DispatcherUnhandledException += new DispatcherUnhandledExceptionEventHandler(Application_DispatcherUnhandledException);
            bool isNewMutex;
            // initiallyOwned is false, so the mutex is only created or opened and never acquired;
            // isNewMutex alone shows whether another process already made a mutex with this name.
            mutexApp = new Mutex(false, "RENSATRA.QQAssistant.Startup", out isNewMutex);
            // A second instance leaves here before Startup is subscribed, so none of the checks or
            // windows below run for it.
            if (!isNewMutex)
            {
                MsgBox.Show(MsgBoxType.Information, null, "亲，本软件同一时间只能运行一次哦！");
                Shutdown();
                return;
            }
            this.Startup += new StartupEventHandler(Application_Startup);
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Debug mode turns on if the config value is exactly "True" (case-sensitive) or if a
            // DEBUG argument is passed; neither source turns it off.
            string isdebugmode = AppCfgService.GetAppConfigSetting("IsDebugMode", "False");
            if (isdebugmode == "True")
            {
                DebugService.IsDebugging = true;
            }
            // Arguments match case-insensitively, so "debug" or "Autorun" also count; unknown
            // arguments are ignored.
            foreach (string s in e.Args)
            {
                if ("DEBUG".Equals(s, StringComparison.OrdinalIgnoreCase))
                {
                    DebugService.IsDebugging = true;
                }
                if ("AUTORUN".Equals(s, StringComparison.OrdinalIgnoreCase))
                {
                    StateService.IsAutoRun = true;
                }
            }
            // Directories are created before any check runs, because the later steps read the
            // theme and plugin folders. A failure here aborts startup.
            if (!PathService.CheckAndCreateAllDir())
            {
                MsgBox.Show(MsgBoxType.Error, null, "初始化目录失败。");
                Shutdown();
                return;
            }
            // These checks run before any window exists, so their message boxes have no owner.
            // Only CheckOther returns a result: false when it has asked for shutdown.
            if (!CheckOther())
            {
                return;
            }
            CheckHost();
            CheckTime();
            CheckUpdate();
            // OnExplicitShutdown keeps the app alive while the component and login dialogs open
            // and close. With the default mode, closing the first dialog could end the app before
            // MainWindow appears, so every exit path below calls Shutdown itself.
            ShutdownMode = ShutdownMode.OnExplicitShutdown;
            // StartupUri is acted on only after this handler returns, so MainWindow opens only
            // once the dialogs below have succeeded.
            StartupUri = new Uri("pack://application:,,,/QQAssistant.UI;component/MainWindow.xaml");
            Exit += new ExitEventHandler(Application_Exit);
            // Theme images go in first, keyed by file name. An image named like one of the string
            // keys below, e.g. Version.png, would make the later Add throw on the duplicate key.
            LoadTheme("Default");
            Resources.Add("BuyUrl", "http://www.assistant-site.example/buy.html");
            Resources.Add("RegUrl", InterfaceURL.Reg);
            Resources.Add("FpwUrl", "http://validate.vendor-portal.example/getpass.asp");
            Resources.Add("AppName", "Q客助手");
            Resources.Add("Copyright_CN", "示例科技有限公司 版权所有");
            Resources.Add("Copyright_EN", "Copyright © 2011-2015 Example Tech Co.,Ltd. All Rights Reserved.");
            Resources.Add("Version", "1.8.17");
            Resources.Add("Website", "http://www.assistant-site.example");
            Resources.Add("Privacy", "http://www.assistant-site.example/privacy.html");
            Resources.Add("License", "授权以及法律信息");
            // A dialog closed without setting DialogResult also returns false, so cancelling ends
            // startup just as a failed check does.
            if (!new ComponentCheckAndInstallWindow().ShowDialog().Value)
            {
                Shutdown();
                return;
            }
            UserService.InitService();
            // The handler is attached before login, so a forced logout at any later point reaches
            // UserService_LoginOut.
            UserService.LoginOut += new LoginOutHandle(UserService_LoginOut);
            if (!new LoginWindow().ShowDialog().Value)
            {
                Shutdown();
                return;
            }
            // PathService gets the user name before CheckAndCreateAllDir runs a second time, this
            // time with the name set. This second result is not checked.
            UserService.SaveConfig();
            PathService.UserName = UserService.LoginUserName;
            PathService.CheckAndCreateAllDir();
            // The start time is taken after login, so it measures time from login, not from
            // process launch.
            StateService.ApplicationStartTime = DateTime.Now;
            AppInfo.InitAllService();
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            try
            {
                // Services stop first. QuitCheck.exe in the plugin folder then gets the arguments
                // "1 <this process id> 10000", e.g. "1 4321 10000". Any failure, including a
                // missing file, is swallowed so the finally block always runs.
                AppInfo.UninitAllService();
                try
                {
                    Process.Start(Path.Combine(PathService.PluginDir, "QuitCheck.exe"), "1 " + Process.GetCurrentProcess().Id.ToString() + " 10000");
                }
                catch
                {
                }
            }
            catch
            {
            }
            finally
            {
                // If the dispatcher is already shutting down, Environment.Exit(0) ends the process
                // directly; otherwise Shutdown is requested.
                if (this.Dispatcher.HasShutdownStarted || this.Dispatcher.HasShutdownFinished)
                {
                    Environment.Exit(0);
                }
                else
                {
                    this.Shutdown();
                }
            }
        }

        private void AppDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // Runs for exceptions thrown on any thread and shows the report as a modal window.
            ExceptionWindow.Show((Exception)e.ExceptionObject);
        }

        private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            ExceptionWindow.Show(e.Exception);
            // Marking the exception handled keeps the dispatcher running after the report closes,
            // so a UI-thread exception does not end the app.
            e.Handled = true;
        }

        void UserService_LoginOut(LoginOutCauses OutCode)
        {
            // Logout can be raised on a non-UI thread. The method then re-enters itself
            // synchronously on the dispatcher, so the message boxes and Shutdown run on the UI
            // thread.
            if (Application.Current.Dispatcher.Thread != Thread.CurrentThread)
            {
                Application.Current.Dispatcher.Invoke(new Action<LoginOutCauses>(UserService_LoginOut), OutCode);
                return;
            }
            // Every cause reaches Shutdown except one path: SessionClosed, answered Yes, where
            // Relogin returns OK. Answering No, or any other relogin result, shows its message if
            // it has one and then shuts down.
            switch (OutCode)
            {
                case LoginOutCauses.AccountExpress:
                    MsgBox.Show(MsgBoxType.Information, this.MainWindow, "您的使用时间已到，请联系客服续费。");
                    break;
                case LoginOutCauses.SecurityChanged:
                    MsgBox.Show(MsgBoxType.Error, this.MainWindow, "您的登录密码可能被修改或不正确，您被迫下线！请重新登录软件，如还有问题请联系客服！");
                    break;
                case LoginOutCauses.SessionClosed:
                    if (MsgBox.Show(MsgBoxType.Question, this.MainWindow, "对不起！与服务器连接中断！！！造成此情况可能为一下几个原因：\n1、您已经在其他地方登陆；\n2、您的密码被修改；\n3、您的网络出现问题。\n\n您是否需要重新登录软件？？？\n点击“是”立即重新登录软件。\n点击“否”将退出软件。") == MessageBoxResult.Yes)
                    {
                        UserLoginStatus loginflag = UserService.Relogin();
                        switch (loginflag)
                        {
                            case UserLoginStatus.AccountExpress:
                                MsgBox.Show(MsgBoxType.Error, this.MainWindow, "您的账号已过期！！！\n若想继续使用，请联系客服充值。");
                                break;
                            case UserLoginStatus.Casenumber:
                                MsgBox.Show(MsgBoxType.Information, this.MainWindow, "检测到您尚未登录绑定的QQ。\n请登录绑定的QQ后再登录本软件。");
                                break;
                            case UserLoginStatus.EmptyPassword:
                                MsgBox.Show(MsgBoxType.Information, this.MainWindow, "密码为空");
                                break;
                            case UserLoginStatus.Lock:
                                MsgBox.Show(MsgBoxType.Error, this.MainWindow, "同一帐号同一时间只能一人登录！！！\n如果您上次异常退出程序，请1-2分钟后尝试重新登录。");
                                break;
                            case UserLoginStatus.NetworkError:
                                MsgBox.Show(MsgBoxType.Error, this.MainWindow, "登录超时，请检查您的网络是否正常！");
                                break;
                            case UserLoginStatus.NotDefined:
                                MsgBox.Show(MsgBoxType.Error, this.MainWindow, "未知错误！");
                                break;
                            case UserLoginStatus.NullUserName:
                                MsgBox.Show(MsgBoxType.Information, this.MainWindow, "用户名为空！");
                                break;
                            case UserLoginStatus.NullUserNameOrNullPassword:
                                MsgBox.Show(MsgBoxType.Error, this.MainWindow, "用户名或密码为空！");
                                break;
                            case UserLoginStatus.OK:
                                // This is the only early return: a successful relogin keeps the
                                // app running with its current windows.
                                return;
                            case UserLoginStatus.UserOrPassError:
                                MsgBox.Show(MsgBoxType.Error, this.MainWindow, "用户名或密码错误！");
                                break;
                            default:
                                break;
                        }
                    }
                    break;
                default:
                    break;
            }
            Shutdown();
        }

        private bool CheckOther()
        {
            // Treats the launch as running from an archive when the startup path contains the temp
            // path, e.g. a folder under the user's Temp directory.
            string startupDir = System.Windows.Forms.Application.StartupPath;
            string tempDir = Path.GetTempPath();
            if (startupDir.Contains(tempDir))
            {
                MsgBox.Show(MsgBoxType.Error, null, "不要在压缩包中直接运行主程序文件，请解压后使用！");
                Shutdown();
                return false;
            }
            // Compares drive letters only. From Windows 8 (version 6.2) on, running from the
            // system drive, e.g. "C" taken from C:\Windows\System32, gives a notice but startup
            // continues.
            string systemDrive = Environment.SystemDirectory.Substring(0, 1);
            if (startupDir.Substring(0, 1) == systemDrive && Environment.OSVersion.Version >= new Version(6, 2))
            {
                    MsgBox.Show(MsgBoxType.Information, null, "检测到您的软件在系统盘下运行，可能会导致部分功能失效。\n若出现这种情况，请将软件文件夹移动到非系统盘下使用！");
            }
            return true;
        }

        private void CheckHost()
        {
            // Drops every line that mentions one of the listed domains, case-insensitively,
            // comment lines included. All other lines are kept in order.
            if (File.Exists(@"C:\Windows\System32\drivers\etc\hosts") == true)
            {
                try
                {
                    StringBuilder sb = new StringBuilder();
                    bool foundHijackedLine = false;
                    using (StreamReader sr = new StreamReader(@"C:\Windows\System32\drivers\etc\hosts", Encoding.Default))
                    {
                        while (!sr.EndOfStream)
                        {
                            string line = sr.ReadLine();
                            if (line.ToLower().IndexOf("site-a.example") >= 0 ||
                                line.ToLower().IndexOf("site-b.example") >= 0 ||
                                line.ToLower().IndexOf("site-c.example") >= 0 ||
                                line.ToLower().IndexOf("site-d.example") >= 0 ||
                                line.ToLower().IndexOf("site-e.example") >= 0 ||
                                line.ToLower().IndexOf("site-f.example") >= 0 ||
                                line.ToLower().IndexOf("vendor-portal.example") >= 0 ||
                                line.ToLower().IndexOf("assistant-site.example") >= 0 ||
                                line.ToLower().IndexOf("site-g.example") >= 0)
                            {
                                foundHijackedLine = true;
                            }
                            else
                            {
                                sb.AppendLine(line);
                            }
                        }
                    }
                    // The file is rewritten only when at least one line was dropped, using the
                    // same default encoding it was read with.
                    if (foundHijackedLine == true)
                    {
                        MsgBox.Show(MsgBoxType.Information, null,
                            "官方检测到您的系统hosts文件被盗版、破解版软件劫持，可能导致软件无法正常运行或软件官网无法打开。\n" +
                            "点击确定后将自动修复，若360等杀毒软件拦截，请允许操作，以便软件可以正常使用！！！");
                        // A write that the system or security software refuses ends up in the
                        // catch below, which shows the repair-failed message.
                        using (StreamWriter sw = new StreamWriter(@"C:\Windows\System32\drivers\etc\hosts", false, Encoding.Default))
                        {
                            sw.Write(sb.ToString());
                        }
                    }
                }
                catch
                {
                    MsgBox.Show(MsgBoxType.Error, null,
                        "软件无法恢复您被劫持的hosts文件，请确认是否已经关闭电脑上的杀毒软件或系统感染病毒！\n" +
                        "若还是无法修复，请尝试用360等工具修复一下系统！");
                }
            }
        }

        private void CheckTime()
        {
            DateTime netTime = RENSATRANetAndConst.GetDateTime();
            // DateTime.MinValue means no network time was obtained, so the check is skipped.
            if (netTime != DateTime.MinValue)
            {
                // Uses the absolute difference in whole seconds. The clock is reset only when it
                // is 86400 seconds (one day) or more off in either direction; a clock 23 hours off
                // is left alone.
                long timediff = Math.Abs((netTime - DateTime.Now).Ticks);
                if ((timediff / TimeSpan.TicksPerSecond) >= 60 * 60 * 24)
                {
                    MsgBox.Show(MsgBoxType.Information, null,
                        "软件检测到您的系统时间异常。\n" +
                        "这可能会造成您使用软件时发生未知错误，造成软件无法正常使用。\n" +
                        "点击确定后软件将自动帮助您校对系统时间。\n" +
                        "若360等杀毒软件拦截，请允许操作，以便软件可以正常使用！！！");
                    ExTime.SetDate(netTime);
                }
            }
        }

        private void CheckUpdate()
        {
            // IntPtr.Zero is passed as the owner because no window exists yet. The executable file
            // name is passed twice, and the meaning of the three trailing flags is set by
            // CheckUpdateV2.
            RENSATRANetAndConst.CheckUpdateV2(IntPtr.Zero, new StringBuilder("https://update.vendor-portal.example/CheckUpdate.php?skey=qke"),
                            new StringBuilder(System.Windows.Forms.Application.StartupPath), new StringBuilder(Path.GetFileName(System.Windows.Forms.Application.ExecutablePath)),
                            new StringBuilder(Path.GetFileName(System.Windows.Forms.Application.ExecutablePath)), new StringBuilder(""), true, true, false);
        }

        private void LoadTheme(string ThemeNameDir)
        {
            string themedir = Path.Combine(PathService.ThemeDir, ThemeNameDir);
            // A blank name or a missing folder falls back to the Default theme folder.
            if (string.IsNullOrWhiteSpace(ThemeNameDir) || Directory.Exists(themedir) == false)
            {
                themedir = Path.Combine(PathService.ThemeDir, "Default");
            }

            this.Resources.BeginInit();
            string[] files = ExDirectory.GetFiles(themedir, "*.ico", "*.jpg", "*.gif", "*.png", "*.bmp");
            foreach (var item in files)
            {
                // The key is the file name without its extension, so logo.png and logo.ico in one
                // folder would collide and the second Add would throw.
                string name = Path.GetFileNameWithoutExtension(item);
                BitmapImage bm = new BitmapImage();
                bm.BeginInit();
                // Opened read-only with FileShare.ReadWrite, so a file that another process holds
                // open can still be loaded. OnLoad reads the whole image in EndInit, so the stream
                // can be closed right after.
                using (FileStream fs = new FileStream(item, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    bm.CacheOption = BitmapCacheOption.OnLoad;
                    bm.StreamSource = fs;
                    bm.EndInit();
                }
                this.Resources.Add(name, bm);
            }
            this.Resources.EndInit();
        }

    }
}
