/*
 * Formats a transfer speed for a multi-binding from three values: a start time, an optional end
 * time that falls back to DateTime.Now, and a byte count. It returns an empty string when there is
 * no start time.
 */
using System;
using System.Globalization;
using System.Resources;
using System.Windows.Data;

namespace TFTPServer.UI.Converters
{
    public class SessionToSpeedConverter : IMultiValueConverter
    {
        #region Implementation of IMultiValueConverter
        [System.ComponentModel.Localizable(false)]
        public object Convert(object[] values, Type targetType,
                              object parameter, CultureInfo culture)
        {
            var top = values[0] != null? (DateTime?) values[0] : null;
            var bottom = values[1] == null? DateTime.Now : (DateTime) values[1] ;
            // The third value must be a boxed long, because unboxing any other numeric type throws
            // InvalidCastException.
            var length = (long)values[2];

            if (top == null) 
                return string.Empty;

            // ToString("N") uses the current thread culture, not the culture argument.
            var speed = ConvertersHelper.GetSpeed(top.Value, bottom, length)/1024;
            return string.Format("{0} KB/s", speed.ToString("N"));
        }

        public object[] ConvertBack(object value, Type[] targetTypes,
                                    object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
