/*
 * Handles events raised by templates in the settings window's resource dictionary; as it owns no
 * window, each handler locates the hosting one with Window.GetWindow on the sender, then drags it
 * from the title grid, closes it from the button, or opens the Tag of a clicked link text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RENSATRA.QQAssistant.Core.Util;

namespace RENSATRA.QQAssistant.UI
{
    public partial class SettingWindow_Style : ResourceDictionary
    {
        private void Title_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Window window = Window.GetWindow((sender as Grid));
            if (window != null)
            {
                window.DragMove();
            }
        }

        private void LinkLabelStyle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Errors from the cast or the link opener are swallowed.
                Object obj = (sender as TextBlock).Tag;
                if (obj != null)
                {
                    WinHttpRequest.OpenLink(obj);
                }
            }
            catch { }
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Window window = Window.GetWindow((sender as Button));
            if (window != null)
            {
                window.Close();
            }
        }
    }
}
