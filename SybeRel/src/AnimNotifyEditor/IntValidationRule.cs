/*
 * WPF binding rule that accepts input only when it parses as an Int32, and otherwise returns an
 * error message with examples.
 */
using System;
using System.Windows.Controls;

namespace JalraRia.SybeRel.AnimNotifyEditor
{
    public class IntValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            try
            {
                // Decimals such as "1.5", out-of-range values and null or non-string input all
                // throw here and are reported as invalid.
                int.Parse((string)value);
            }
            catch(Exception)
            {
                return new ValidationResult(false, "You must enter an integer (whole number). Eg. 4, -2");
            }
            return new ValidationResult(true, null);
        }
    }
}
