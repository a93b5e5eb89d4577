/*
 * WPF validation rule that checks text against a regular expression, by default a folder-path
 * pattern. Empty or null text passes only when CanBeEmpty is true, and a mismatch reports
 * ErrorMessage.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;


namespace TFTPServer.UI.Validators
{
	class RegexValidationRule : ValidationRule
	{
		public RegexValidationRule()
		{
			// A drive letter with a colon or a leading backslash must be followed by at least one
			// backslash: "C:\Temp" and "\\server" match, "C:" alone does not.
			Regex = @"^(([a-zA-Z]\:)|(\\))(\\{1}|((\\{1})[^\\]([^/:*?<>""|]*))+)$";
			ErrorMessage = TFTPServer.UI.Properties.Resources.RegexValidationRule_RegexValidationRule_Should_be_valid_folder_path_;
			CanBeEmpty = false;
		}

		[Localizable(false)]
		public string Regex { get; set; }

		public bool CanBeEmpty { get; set; }

		public string ErrorMessage { get; set; }

		public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
		{
			var result = ValidationResult.ValidResult;

			// A value that is not a string makes this cast throw.
			var text = (string)value;
			if (string.IsNullOrEmpty(text))
			{
				if (!CanBeEmpty)
				{
					result = new ValidationResult(false, Properties.Resources.RegexValidationRule_Validate_Field_should_not_be_empty_);
				}
			}
			else
			{
				// Regex is read at validation time, so a pattern set on the rule replaces the
				// default.
				var ip = System.Text.RegularExpressions.Regex.Match(text, Regex);
				if (!ip.Success)
				{
					result = new ValidationResult(false, ErrorMessage);
				}
			}
			return result;
		}
	}
}
