/*
 * Checks, for a WPF binding group, that the permission's StartAddress and EndAddress are both
 * valid dotted IPv4 texts and that the start does not come after the end. Both proposed values are
 * read from the group, and each is checked with a RegexValidationRule using the pattern below.
 * Only then are they parsed and compared byte by byte. The first failure is returned, with a start
 * or end prefix added to its message.
 */
namespace TFTPServer.UI.Validators
{
    using System;
    using System.Linq;
    using System.Net;
    using System.Windows.Controls;
    using System.Windows.Data;

    using TFTPServer.Foundation.Definitions;

    class IPAddressRelationValidationRule : ValidationRule
    {
        /// <summary>
        /// Handed to the regex rule, then wrapped with the start or end prefix when that rule
        /// fails.
        /// </summary>
        private string ipRegexErrorMessage = Properties.Resources.IPAddressRelationValidationRule_ipRegexErrorMessage_Should_be_valid_IP_address_;
        //Pattern: http://stackoverflow.com/questions/21373593/ip-address-start-and-end-range-validation-clrhost
        private const string ipRegex = @"\b(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\.(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\.(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\.(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\b";

        [System.ComponentModel.Localizable(false)]
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            ValidationResult validationResult = ValidationResult.ValidResult;

            // Any value other than a BindingGroup, such as a single field value, passes as valid;
            // the rule acts only at group level.
            BindingGroup parent = value as BindingGroup;
            if (parent != null)
            {
                bool startAddressFound, endAdrressFound;
                object startAddress, endAddress;
                // Both values are read from the group's item that is the permission, which must
                // carry StartAddress and EndAddress.
                object permission = parent.Items.OfType<IIPPermission>().FirstOrDefault();
                // TryGetValue reads the group's proposed value for the named property. If either
                // name is missing from the group, the properties-not-found result is returned.
                startAddressFound = parent.TryGetValue(permission, "StartAddress", out startAddress);
                endAdrressFound = parent.TryGetValue(permission, "EndAddress", out endAddress);

                if (!startAddressFound || !endAdrressFound)
                {
                    validationResult = new ValidationResult(false,
                        Properties.Resources.IPAddressRelationValidationRule_Validate_Properties_not_found_);
                }
                else
                {
                    // One rule instance checks both addresses in turn.
                    RegexValidationRule ipValidation = new RegexValidationRule()
                                                           {
                                                               Regex = ipRegex,
                                                               ErrorMessage = ipRegexErrorMessage
                                                           };

                    // Start is checked first, so when both addresses are invalid only the start
                    // error is reported.
                    validationResult = ipValidation.Validate(startAddress, System.Globalization.CultureInfo.CurrentUICulture);
                    if (!validationResult.IsValid)
                    {
                        validationResult = new ValidationResult(false,
                            System.String.Format(Properties.Resources.IPAddressRelationValidationRule_Validate_Start_Address___0_,
                                                 validationResult.ErrorContent));
                    }
                    else
                    {
                        validationResult = ipValidation.Validate(endAddress, System.Globalization.CultureInfo.CurrentUICulture);

                        if (!validationResult.IsValid)
                        {
                            validationResult = new ValidationResult(false,
                                System.String.Format(Properties.Resources.IPAddressRelationValidationRule_Validate_End_Address___0_,
                                                     validationResult.ErrorContent));
                        }
                        else
                        {
                            // The casts expect the proposed values to be strings, and parsing
                            // happens only after both pass the regex.
                            IPAddress start = IPAddress.Parse((string) startAddress),
                                      end = IPAddress.Parse((string) endAddress);
                            if (IPAddressCompare(start, end) > 0)
                            {
                                validationResult = new ValidationResult(false,
                                    Properties.Resources.IPAddressRelationValidationRule_Validate_Start_address_must_be_lesser_than_End_address_);
                            }
                        }
                    }
                }
            }

            return validationResult;
        }

        private static int IPAddressCompare(IPAddress x, IPAddress y)
        {
            int result = 0;

            byte[] ipBytesX = x.GetAddressBytes();
            byte[] ipBytesY = y.GetAddressBytes();

            if (ipBytesX.Length != ipBytesY.Length)
            {
                result = ipBytesX.Length - ipBytesY.Length;
            }
            else
            {
                for (int i = 0; i < ipBytesX.Length; i++)
                {
                    if (ipBytesX[i] != ipBytesY[i])
                    {
                        result = ipBytesX[i] - ipBytesY[i];
                        break;
                    }
                }
            }
            return result;
        }
    }
}
