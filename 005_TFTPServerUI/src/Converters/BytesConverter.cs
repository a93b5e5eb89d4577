using System;
using System.Windows.Data;
using System.ComponentModel;


namespace TFTPServer.UI.Converters
{
	/// <summary>
	/// Converts a number of bytes to a user-friendly string.
	/// </summary>
	[Localizable(false)]
	[ValueConversion(typeof(int), typeof(string))]
	class BytesConverter : IValueConverter
	{
		/// <summary>
		/// Converts the specified <paramref name="value"/> to string with appropriate unit of measurement (B, KB, MB).
		/// </summary>
		/// <param name="value">The value.</param>
		/// <param name="targetType">Type of the target (ignored).</param>
		/// <param name="parameter">The parameter (ignored).</param>
		/// <param name="culture">The culture (ignored).</param>
		/// <returns></returns>
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// The cast is an unboxing, so the bound value must be a boxed long; an int or null
			// throws here despite the int declared in the attribute.
			var bytesNumber = (long)value;

			string result;
			// Zero is shown as N/A rather than "0 B".
			if (bytesNumber == 0)
			{
				result = "N/A";
			}
			else
				if (bytesNumber < 1024)
				{
					result = string.Format("{0} B", bytesNumber);
				}
				else if (bytesNumber < 1048576)
				{
					// The #.## format drops trailing zeros and the point, so 1536 bytes gives "1.5
					// KB" and 2048 bytes gives "2 KB".
					result = string.Format("{0:#.##} KB", (double)bytesNumber / 1024);
				}
				else
				{
					// 1048576 is 1024 * 1024; for example 3145728 bytes gives "3 MB".
					result = string.Format("{0:#.##} MB", (double)bytesNumber / (1024 * 1024));
				}
			return result;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
