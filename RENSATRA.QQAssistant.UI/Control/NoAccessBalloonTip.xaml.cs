using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using H.NotifyIcon;
using System.Windows.Input;

namespace RENSATRA.QQAssistant.UI.Control
{
    public partial class NoAccessBalloonTip : UserControl
    {
        /// <summary>
        /// Computed on read with no change notification. The fields must already hold their values
        /// when bindings first read it.
        /// </summary>
        public string TipContext
        { get { return string.Format("对不起，客户 “{0}（QQ：{1}）” 已经被 “{2}（{3}）” 独占，您无法与其交谈！", kehuNick, kehuQQ, kefuName, kefuNum); } }

        string kehuNick = "";
        long kehuQQ = 0;
        string kefuName = "";
        string kefuNum = "";
        bool isClosing = false;
        public NoAccessBalloonTip(string kehuNick, long kehuQQ, string kefuName, string kefuNum)
        {
            // Fields are assigned before InitializeComponent so bindings created during it see
            // real values rather than the defaults.
            this.kehuNick = kehuNick;
            this.kehuQQ = kehuQQ;
            this.kefuName = kefuName;
            this.kefuNum = kefuNum;

            InitializeComponent();

            // Intercepts the TaskbarIcon's own balloon close so the control can play its fade-out
            // before the popup goes away.
            TaskbarIcon.AddBalloonClosingHandler(this, OnBalloonClosing);
        }

        private void OnBalloonClosing(object sender, RoutedEventArgs e)
        {
            // Marking the event handled keeps the balloon open. isClosing stops later mouse-overs
            // from restarting the close timer.
            e.Handled = true;
            isClosing = true;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            TaskbarIcon taskbarIcon = TaskbarIcon.GetParentTaskbarIcon(this);
            taskbarIcon.CloseBalloon();
        }

        /// <summary>
        /// By subscribing to the <see cref="System.Windows.Media.Animation.Timeline.Completed"/> event
        /// and setting the <see cref="EventTrigger.SourceName"/> on the <see cref="BeginStoryboard"/>, code file
        /// are svaed.
        /// </summary>
        private void OnFadeOutCompleted(object sender, EventArgs e)
        {
            // The balloon is hosted directly in a Popup. Closing that popup at the end of the fade
            // removes the balloon.
            Popup pop = (Popup)this.Parent;
            //now it is save to remove the balloon itself, which also closes the popup
            pop.IsOpen = false;
        }

        private void uc_MouseEnter(object sender, MouseEventArgs e)
        {
            // Once closing has begun, hovering must not reset the timer and keep the balloon
            // alive.
            if (isClosing)
            {
                return;
            }
            /// by calling this method, the TaskbarIcon's balloon tool tip logic
            /// will assume that the user is interested in the message - regardless
            /// whether it was the balloon or the tray icon that received the cursor.
            /// As a result, the tool tip will not elapse, so the user has a chance
            /// to followup on the message shown.

            //get a handle on the tray and call the toast interaction handler.
            TaskbarIcon taskbarIcon = TaskbarIcon.GetParentTaskbarIcon(this);
            taskbarIcon.ResetBalloonCloseTimer();
        }
    }
}
