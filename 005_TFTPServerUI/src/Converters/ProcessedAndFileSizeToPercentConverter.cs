/*
 * Turns a processed count and a file size, bound together, into either a fraction or a percentage
 * string, chosen by the converter parameter. Any exception during the conversion is traced and
 * then rethrown to the binding.
 */
using System;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Markup;
using System.ComponentModel;
using System.Diagnostics;

namespace TFTPServer.UI.Converters
{
    public class ProcessedAndFileSizeToPercentConverter : IMultiValueConverter
    {
        [Localizable(false)]
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                string command = (string) parameter;
                // values[0] must be the processed count and values[1] the file size, both boxed
                // longs, or the cast throws.
                long processed = (long) values[0];
                long fileSize = (long) values[1];

                // A zero size returns the integer 0 for either command and avoids dividing by
                // zero.
                if (fileSize == 0)
                    return 0;

                var ratio = (double) processed/fileSize;
                if (command == "Ratio")
                    return ratio;

                if (command == "Percents")
                {
                    var percents = ratio*100;
                    // Example: 256 of 1024 gives ratio 0.25, then 25, then "25%". ToByte throws
                    // once the rounded percentage passes 255.
                    var result = string.Format("{0}%", System.Convert.ToByte(Math.Round(percents)));
                    return result;
                }
            }
            catch(Exception ex)
            {
                Trace.TraceError(ex.Message);
                throw;
            }
            // Any parameter other than "Ratio" or "Percents" yields null.
            return null;
        }
        #region IMultiValueConverter Members

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
