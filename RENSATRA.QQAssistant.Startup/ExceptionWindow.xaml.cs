/*
 * Builds a plain-text crash report for one exception and shows it in a modal window that can copy
 * the report to the clipboard or save it as a log file. The constructor writes the report in
 * sections: the exception's message, source, method and stack; every assembly loaded in the app
 * domain; and the distinct module paths of every process it can read. It also stamps the suggested
 * file name with the current time. App's exception handlers reach this window through the static
 * Show.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using System.IO;
using RENSATRA.QQAssistant.Core.Util;

namespace RENSATRA.QQAssistant.Startup
{
    /// <summary>
    /// ExceptionWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ExceptionWindow : Window
    {
        /// <summary>
        /// Default file name for the save dialog. The constructor replaces it with a time-stamped
        /// name whenever an exception is given, so only a null exception keeps it.
        /// </summary>
        string LogFileName = "Q客助手错误日志.log";

        public ExceptionWindow(Exception e)
        {
            InitializeComponent();
            // A null exception gives only placeholder text and skips the rest, including the
            // wrapping and scrollbar setup.
            if (e == null)
            {
                txt_Error.Text = "暂无异常信息";
                return;
            }
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("==================== 以下是基本信息 ====================");
            sb.AppendLine("异常消息：" + e.Message);
            sb.AppendLine("异常源：" + e.Source);
            sb.AppendLine("异常方法：" + e.TargetSite?.ToString());

            sb.AppendLine("==================== 以下是堆栈信息 ====================");
            sb.AppendLine(e.StackTrace);

            sb.AppendLine("================= 以下是 .Net 模块信息 =================");

            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (var assembly in assemblies)
            {
                // Dynamic assemblies have no file location, so they are listed by full name
                // followed by each of their types.
                if (assembly.IsDynamic)
                {
                    sb.AppendLine("[Dynamic]    " + assembly.FullName);
                    foreach (Type type in assembly.GetTypes())
                    {
                        sb.AppendLine("  " + type.ToString());
                    }
                }
                else
                {
                    sb.AppendLine(assembly.Location + "    " + assembly.FullName);
                }
            }

            sb.AppendLine("================== 以下是系统模块信息 ==================");

            // Keyed by the lowercase path, so a module loaded in many processes is listed once,
            // with the casing of its first occurrence.
            Dictionary<string, string> dictSystemModule = new Dictionary<string, string>();

            Process[] processes = Process.GetProcesses();
            foreach (var process in processes)
            {
                // Reading Modules fails for processes this one cannot access, such as system
                // processes; those are skipped silently.
                try
                {
                    foreach (ProcessModule module in process.Modules)
                    {
                        string filename = module.FileName.ToLower();
                        if (!dictSystemModule.ContainsKey(filename))
                        {
                            dictSystemModule.Add(filename, module.FileName);
                        }
                    }
                }
                catch
                {
                }
                finally
                {
                    process.Dispose();
                }
            }
            foreach (var path in dictSystemModule.Values)
            {
                sb.AppendLine(path);
            }

            sb.AppendLine("==================== 异常报告已结束 ====================");

            // The stamp is 14 digits, from the year down to the second, so reports saved in
            // different seconds get different suggested names.
            LogFileName = "Q客助手错误日志_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".log";

            txt_Error.Text = sb.ToString();
            txt_Error.AcceptsReturn = true;
            txt_Error.TextWrapping = TextWrapping.Wrap;
            txt_Error.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
        }

        private void copy_click(object sender, RoutedEventArgs e)
        {
            System.Windows.Clipboard.SetText(txt_Error.Text);
        }

        private void savefile_click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog()
            {
                AddExtension = true,
                CheckPathExists = true,
                DefaultExt = "log",
                FileName = LogFileName,
                Filter = "日志文件（*.Log）|*.log",
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                OverwritePrompt = true,
                ValidateNames = true,
                Title = "保存路径"
            };
            try
            {
                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    try
                    {
                        // A write error is shown, and the window stays open either way.
                        File.WriteAllText(dlg.FileName, txt_Error.Text, Encoding.UTF8);
                    }
                    catch (Exception ex)
                    {
                        MsgBox.Show(MsgBoxType.Error, this, "日志保存失败：" + ex.Message);
                    }
                }
            }
            finally
            {
                // Dispose runs whether or not the user confirmed the dialog.
                if (dlg != null)
                    dlg.Dispose();
            }
        }

        private void accept_click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the modal window, which lets Show return.
            this.DialogResult = true;
        }

        public static void Show(Exception e)
        {
            // Blocks the caller until the user closes the window.
            new ExceptionWindow(e).ShowDialog();
        }
    }
}
