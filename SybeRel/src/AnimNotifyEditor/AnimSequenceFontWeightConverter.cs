/*
 * Drives a one-way WPF binding that shows an animation sequence in bold when it has at least one
 * notify, and in normal weight otherwise.
 */
using System;
using System.Windows;
using System.Windows.Data;
using JalraRia.SybeRel.AnimNotifyEditor;
namespace JalraRia.SybeRel.AnimNotifyEditor
{
    [System.Windows.Data.ValueConversion(typeof(AnimNotifyEditor.IAnimSequence), typeof(System.Windows.FontWeight))]
    public class AnimSequenceFontWeightConverter : IValueConverter
    {
        /// <summary>
        /// Any value that is not an IAnimSequence, including null, gets normal weight rather than
        /// an error.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            IAnimSequence sequence = value as IAnimSequence;
            if (null == sequence)
            {
                return System.Windows.FontWeights.Normal;
            }
            return (sequence.AnimNotifies.Count > 0) ? System.Windows.FontWeights.Bold : System.Windows.FontWeights.Normal;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("The ConvertBack method is not supported because this Converter should only be used in a one-way Binding.");
        }
    }

}
