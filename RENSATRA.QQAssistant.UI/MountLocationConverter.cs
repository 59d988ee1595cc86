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
        /// A checked button gives the direction its parameter names. An unchecked button changes
        /// nothing, as the button checked in its place sets the direction.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool && ((bool)value))
            {
                return parameter.ToString() == "right" ? DirectionEnum.QQRight : DirectionEnum.QQLeft;
            }
            else
            {
                return Binding.DoNothing;
            }
        }
    }
}
