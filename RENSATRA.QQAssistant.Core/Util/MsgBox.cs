/*
 * Shows a standard WPF message box with a fixed caption, choosing buttons and icon from MsgBoxType
 * and moving to the owner's thread when needed.
 */
using System;
using System.Windows;

namespace RENSATRA.QQAssistant.Core.Util
{
    public enum MsgBoxType
    {
        OK,
        Information,
        Error,
        Question,
        YesNo
    }

    public static class MsgBox
    {
        /// <summary>
        /// A null owner shows the box ownerless; an owner of another thread is reached through its
        /// Dispatcher.
        /// </summary>
        public static MessageBoxResult Show(MsgBoxType type, Window owner, string text)
        {
            if (owner != null && !owner.Dispatcher.CheckAccess())
            {
                // Invoke blocks until the call on the owner's thread returns, so the caller still
                // gets the pressed button.
                return (MessageBoxResult)owner.Dispatcher.Invoke(new Func<MessageBoxResult>(() => Show(type, owner, text)));
            }
            // Only Question and YesNo get Yes/No buttons; YesNo differs from Question by showing
            // no icon.
            MessageBoxButton button = type == MsgBoxType.Question || type == MsgBoxType.YesNo ? MessageBoxButton.YesNo : MessageBoxButton.OK;
            MessageBoxImage image = type == MsgBoxType.Information ? MessageBoxImage.Information
                : type == MsgBoxType.Error ? MessageBoxImage.Error
                : type == MsgBoxType.Question ? MessageBoxImage.Question : MessageBoxImage.None;
            return owner == null ? MessageBox.Show(text, "提示", button, image) : MessageBox.Show(owner, text, "提示", button, image);
        }
    }
}
