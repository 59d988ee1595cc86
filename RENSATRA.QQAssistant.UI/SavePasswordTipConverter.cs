/*
 * Turns the save-password flag into a tip text; a value that is not a bool gives an empty string.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace RENSATRA.QQAssistant.UI
{
    [ValueConversion(typeof(bool), typeof(string))]
    public class SavePasswordTipConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool)
            {
                if ((bool)value)
                {
                    return "您设置了记住密码，登录时无需再输入。";
                }
                else
                {
                    return "您没有设置记住登录密码。";
                }
            }
            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Back-conversion ignores the text and always yields true.
            return true;
        }
    }
}
