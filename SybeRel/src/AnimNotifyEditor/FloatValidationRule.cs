/*
 * WPF binding rule that accepts input only when it parses as a float, and otherwise returns an
 * error message with examples.
 */
using System;
using System.Windows.Controls;

namespace JalraRia.SybeRel.AnimNotifyEditor
{
    public class FloatValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            try
            {
                // A null or non-string value also throws here, so it counts as invalid; parsing
                // uses the current culture, not cultureInfo.
                float.Parse((string)value);
            }
            catch(Exception)
            {
                return new ValidationResult(false, "You must enter a number. Eg. 1.2, 5, -9.56");
            }
            return new ValidationResult(true, null);
        }
    }
}
