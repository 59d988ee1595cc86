/*
 * Checks at startup for the Visual C++ 2013 x86 runtime and, when it is missing or older than
 * 12.0.30501.0, installs it silently from the component folder while TipText reports progress.
 * Window_Loaded starts InstallFunction on a background thread; on every return path its finally
 * block marshals to the UI thread and sets DialogResult from ContinueStartup, which closes the
 * dialog. Window_Closing refuses any other close while the worker runs.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using RENSATRA.QQAssistant.Core.Service;
using RENSATRA.QQAssistant.Core.Util;

namespace RENSATRA.QQAssistant.UI
{
    /// <summary>
    /// ComponentCheckAndInstallWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ComponentCheckAndInstallWindow : Window, INotifyPropertyChanged
    {
        Thread InstallThread;
        /// <summary>
        /// Set just before DialogResult, whose assignment closes the window and raises
        /// Window_Closing synchronously; without it that close would be cancelled.
        /// </summary>
        bool IsDialogResult = false;
        /// <summary>
        /// Becomes the DialogResult. It is set false when the installer file is missing or fails, or
        /// when the user chooses to restart.
        /// </summary>
        bool ContinueStartup = true;
        public ComponentCheckAndInstallWindow()
        {
            InitializeComponent();
            this.DataContext = this;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            InstallThread = new Thread(InstallFunction);
            // STA because the worker itself calls MsgBox.Show, and WPF requires STA for threads
            // that create UI.
            InstallThread.ApartmentState = ApartmentState.STA;
            InstallThread.IsBackground = true;
            InstallThread.Start();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // ThreadState is a flag set, so Stopped is tested by masking.
            e.Cancel = (InstallThread.ThreadState & (System.Threading.ThreadState.Stopped)) != System.Threading.ThreadState.Stopped && !IsDialogResult;
        }

        private void InstallFunction()
        {
            try
            {
                string vcredist_x86 = "";
                Version v_vcredist_x86 = null;

                TipText = "正在初始化 - 请稍后";
                // The pauses only let each message stay visible before the next replaces it.
                Thread.Sleep(100);
                TipText = "正在检测软件运行所需的组件";
                Thread.Sleep(100);


                vcredist_x86 = ConfigRegistry.GetRegistryValue<string>(ConfigRegistry.RegistryRootKeyNameEnum.LOCAL_MACHINE, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5e4b593b-ca3c-429c-bc49-b51cbf46e72a}", "DisplayVersion", "0.0.0.0");

                // Installs when the value fails to parse or is lower: "12.0.21005.1" parses but
                // its build 21005 is below 30501, so it installs; "12.0.40660.0" skips the
                // install.
                if (!Version.TryParse(vcredist_x86, out v_vcredist_x86) || !(v_vcredist_x86 >= new Version("12.0.30501.0")))
                {
                    TipText = "检测到您的计算机尚未安装 Visual C++ 2013 Redistributable，即将为您安装。";
                    Thread.Sleep(300);

                    if (!File.Exists(Path.Combine(PathService.ComponentDir, "vcredist_2013_12.0.30501.0_x86.exe")))
                    {
                        MsgBox.Show(MsgBoxType.Error, this, "没有找到需要安装组件的安装文件！软件无法正常运行！\n请重新下载并安装本软件。");
                        // Returning inside try still runs finally, so the dialog closes with
                        // DialogResult false.
                        ContinueStartup = false;
                        return;
                    }

                    TipText = "正在安装 Visual C++ 2013 Redistributable (x86) - 12.0.30501\n安装可能需要花费一些时间 ，请耐心等待。";
                    Thread.Sleep(300);

                    // Quiet, no-restart install; WaitForExit blocks only this worker, not the UI.
                    Process installer = Process.Start(Path.Combine(PathService.ComponentDir, "vcredist_2013_12.0.30501.0_x86.exe"), "/install /quiet /norestart");
                    installer.WaitForExit();
                    // These two exit codes are treated as needing a restart. 0, and 1638 (a newer
                    // version is already installed), report success; any other code is a failure.
                    if (installer.ExitCode == 1641 || installer.ExitCode == 3010)
                    {
                        if (MsgBox.Show(MsgBoxType.YesNo, this, "安装 Visual C++ 2013 Redistributable 完成。\n您必须重新启动您的计算机才能正常使用本软件，是否重启？\n选择“是”立即重启计算机。\n选择“否”继续运行，但软件某些功能可能会出现问题。") == MessageBoxResult.Yes)
                        {
                            ContinueStartup = false;
                            // ContinueStartup is false, so the dialog closes with false while
                            // Windows restarts.
                            Process.Start("shutdown", "/r");
                            return;
                        }
                    }
                    else if (installer.ExitCode != 0 && installer.ExitCode != 1638)
                    {
                        MsgBox.Show(MsgBoxType.Error, this, "安装 Visual C++ 2013 Redistributable 失败（错误代码：" + installer.ExitCode + "）！软件无法正常运行！");
                        ContinueStartup = false;
                        return;
                    }
                    // Reached on exit code 0 or 1638, or on a restart code when the user declines
                    // to restart.
                    TipText = "Visual C++ 2013 Redistributable 安装成功。";
                    Thread.Sleep(300);
                }

                TipText = "检测完成";
                Thread.Sleep(300);
            }
            finally
            {
                InstallFunctionExit();
            }
        }

        private void InstallFunctionExit()
        {
            // DialogResult must be set on the window's thread, so a call from the worker re-enters
            // through the Dispatcher.
            if (Thread.CurrentThread != this.Dispatcher.Thread)
            {
                this.Dispatcher.Invoke(new Action(InstallFunctionExit));
                return;
            }
            IsDialogResult = true;
            DialogResult = ContinueStartup;
        }

        private string m_TipText = "";
        public string TipText
        {
            get { return m_TipText; }
            set
            {
                // Raises PropertyChanged only on a real change; WPF bindings accept this
                // notification from the worker thread for a plain string property.
                if (value != m_TipText)
                {
                    m_TipText = value;
                    OnPropertyChanged(nameof(TipText));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string PropertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
        }
    }
}
