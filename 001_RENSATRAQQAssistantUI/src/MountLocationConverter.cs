using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using RENSATRA.QQAssistant.Core.Service;

namespace RENSATRA.QQAssistant.UI
{
    [ValueConversion(typeof(DirectionEnum), typeof(bool))]
    public class MountLocationConverter : IValueConverter
    {
        /// <summary>
        /// Each radio button passes "right" or "left" as the parameter. Only the button matching
        /// MountDirection gets true.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DirectionEnum)
            {
                if ((((DirectionEnum)value) == DirectionEnum.QQRight && parameter.ToString() == "right") || (((DirectionEnum)value) == DirectionEnum.QQLeft && parameter.ToString() == "left"))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The parameter is ignored here: true always maps to QQRight, and anything else maps to
        /// QQLeft.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool && ((bool)value))
            {
                return DirectionEnum.QQRight;
            }
            else
            {
                return DirectionEnum.QQLeft;
            }
        }
    }
}
