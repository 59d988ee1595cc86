using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Interop;

namespace RENSATRA.QQAssistant.Core.Util
{
    public static class RENSATRANetAndConst
    {
        /// <summary>
        /// The sign-in server's time from its Date header; DateTime.MinValue when it cannot be had.
        /// </summary>
        public static DateTime GetDateTime()
        {
            try
            {
                using (HttpWebResponse response = WinHttpRequest.Send(InterfaceURL.Server + "/", null))
                {
                    return DateTime.Parse(response.Headers[HttpResponseHeader.Date]);
                }
            }
            catch (Exception)
            {
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Asks url for the newest version (a version line, then the download address) and, when it
        /// is newer than the file version of exe in dir, opens the download address. runExe and
        /// args name what the update would run afterwards; the download page needs neither.
        /// A failed request does nothing.
        /// </summary>
        public static void CheckUpdateV2(IntPtr owner, StringBuilder url, StringBuilder dir, StringBuilder exe, StringBuilder runExe, StringBuilder args,
            bool askFirst, bool exitAfterDownload, bool showUpToDate)
        {
            string[] reply;
            try
            {
                reply = WinHttpRequest.ReadLines(url.ToString(), null);
            }
            catch (Exception)
            {
                return;
            }
            Window window = owner == IntPtr.Zero ? null : HwndSource.FromHwnd(owner).RootVisual as Window;
            Version newest;
            Version current = new Version(FileVersionInfo.GetVersionInfo(Path.Combine(dir.ToString(), exe.ToString())).FileVersion);
            if (!Version.TryParse(reply[0].Trim(), out newest) || newest <= current)
            {
                if (showUpToDate)
                {
                    MsgBox.Show(MsgBoxType.Information, window, "当前已是最新版本。");
                }
                return;
            }
            if (askFirst && MsgBox.Show(MsgBoxType.Question, window, "发现新版本 " + newest + "，是否前往下载？") != MessageBoxResult.Yes)
            {
                return;
            }
            WinHttpRequest.OpenLink(reply[1].Trim());
            if (exitAfterDownload)
            {
                Environment.Exit(0);
            }
        }
    }
}
