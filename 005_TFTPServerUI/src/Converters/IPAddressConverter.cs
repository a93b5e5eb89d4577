/*
 * Converts an IPAddress to its text for a WPF binding and parses edited text back into an
 * IPAddress.
 */
using System;
using System.Windows.Data;
using System.Net;
namespace TFTPServer.UI.Converters
{
    [ValueConversion(typeof(IPAddress), typeof(System.String))]
    public class IPAddressConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            return value.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Text that is not a valid address makes IPAddress.Parse throw a FormatException, so
            // the binding rejects the edit.
            return IPAddress.Parse((string)value);
        }

        #endregion
    }
}
