/*
 * Formats the remaining time of a transfer for a multi-binding whose values are remaining bytes,
 * speed and session start. It returns an empty string before the session starts, a not-available
 * text when speed or remaining bytes is zero, and otherwise the result of
 * ConvertersHelper.GetRemainTime in the constant TimeSpan format.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Data;
using TFTPServer.Foundation.Definitions;
using TFTPServer.InfrastructureServices;


namespace TFTPServer.UI.Converters
{
	public class SessionToRemainConverter : IMultiValueConverter
	{
		[Localizable(false)]
		public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			try
			{
				// Each cast throws unless the bound value is a boxed long; the catch below traces
				// the message and rethrows.
				long remainBytes = (long)values[0];
				long speed = (long)values[1];
				var sessionStart = (DateTime?)values[2];
				if (sessionStart == null)
				{
					return string.Empty;
				}
				// A zero speed or zero remaining bytes never reaches GetRemainTime.
				if (speed == 0 || remainBytes == 0)
				{
					return Properties.Resources.SessionToRemainConverter_Convert_N_A;
				}
				TimeSpan remain = ConvertersHelper.GetRemainTime(sessionStart, speed, remainBytes);
				return remain.ToString("c");
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.TraceError(ex.Message);
				throw;
			}
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
