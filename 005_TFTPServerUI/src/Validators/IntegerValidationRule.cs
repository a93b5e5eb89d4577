/*
 * Checks that a text field holds an integer from Min to Max inclusive, defaulting to 0 through
 * int.MaxValue. Every value passes unless IsEnabled is set to true.
 */
using System.Windows.Controls;

namespace TFTPServer.UI.Validators
{
    class IntegerValidationRule : ValidationRule
    {
        public IntegerValidationRule()
        {
            Min = 0;
            Max = int.MaxValue;
        }

        public int Min { get; set; }

        public int Max { get; set; }

        /// <summary>
        /// Stays false unless set, because the constructor leaves it alone, and while false every
        /// value passes.
        /// </summary>
        public bool IsEnabled { get; set; }

        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            if (!IsEnabled)
            {
                return ValidationResult.ValidResult;
            }
            ValidationResult result = ValidationResult.ValidResult;

            // The value must be a string or null; any other type makes the cast throw.
            string numberString = (string)value;

            if (string.IsNullOrEmpty(numberString))
            {
                result = new ValidationResult(false, Properties.Resources.IntegerValidationRule_Validate_Field_should_not_be_empty_);
            }
            else
            {
                int number;
                // Accepts surrounding whitespace and a leading sign. Numbers outside the Int32
                // range get the invalid-number message, not the range message.
                if (!int.TryParse(numberString, out number))
                {
                    result = new ValidationResult(false, Properties.Resources.IntegerValidationRule_Validate_Entered_invalid_integer_number_);
                }
                else if (number < Min || number > Max)
                {
                    // Example: with Min 1 and Max 65535, "70000" parses but fails with "1" and
                    // "65535" in the message.
                    return new ValidationResult(false, System.String.Format(Properties.Resources.IntegerValidationRule_Validate_Should_be_in_the_range__0__to__1__,Min, Max));
                }
            }

            return result;
        }
    }
}
