/*
 * Two-way converter: a target is true exactly when the source equals the converter parameter, and
 * setting it true writes that parameter back.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace TFTPServer.UI.Converters
{
	public class EnumToBooleanConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return value.Equals(parameter);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A false target returns Binding.DoNothing, so the source keeps its value.
			if (value.Equals(false))
				return Binding.DoNothing;
			return parameter;
		}
	}
}
