/*
 * Builds the cell template of a float column from its metadata. A valid FloatSlider spec gives a
 * PopupSliderTrigger with that range and orientation; anything else gives a NumericTextBox. Both
 * bind two-way to StringValue through the base binding. That binding picks up this class's float
 * rule, because GetStringValueDataBinding calls the overridden GetValidationRule.
 */
using System.Windows;
using System.Windows.Controls;

namespace JalraRia.SybeRel.AnimNotifyEditor
{
    /// <summary>
    /// A float property whose metadata is "FloatSlider,min,max[,orientation]" gets a popup slider;
    /// any other float gets a numeric text box that takes only numbers.
    /// </summary>
    public class FloatDataTemplateProvider : DefaultDataTemplateProvider
    {
        public FloatDataTemplateProvider(string objectName, string metaData)
            : base(objectName, metaData)
        {
        }

        public override DataTemplate GetDataTemplate()
        {
            // The parser fills these only on the slider path. When the type check or the parse
            // fails, the text box below is used and these defaults go unused.
            float minimum = 0.0f;
            float maximum = 1.0f;
            Orientation orientation = Orientation.Horizontal;
            if (MetaDataParser.GetMetaDataType(MetaData) == MetaDataParser.MetaDataType.FloatSlider &&
                MetaDataParser.TryParseFloatSliderMetaData(MetaData, ref minimum, ref maximum, ref orientation))
            {
                var sliderElementFactory = new FrameworkElementFactory(typeof(PopupSliderTrigger));
                // The slider's value is a double, which the text rule would reject.
                var binding = GetStringValueDataBinding();
                binding.ValidationRules.Clear();
                sliderElementFactory.SetBinding(PopupSliderTrigger.ValueProperty, binding);
                sliderElementFactory.SetValue(PopupSliderTrigger.MinimumProperty, (double)minimum);
                sliderElementFactory.SetValue(PopupSliderTrigger.MaximumProperty, (double)maximum);
                sliderElementFactory.SetValue(PopupSliderTrigger.OrientationProperty, orientation);
                return new DataTemplate { VisualTree = sliderElementFactory };
            }

            var textBoxElementFactory = new FrameworkElementFactory(typeof(NumericTextBox));
            textBoxElementFactory.SetBinding(TextBox.TextProperty, GetStringValueDataBinding());
            SetDefaultTextBoxValues(textBoxElementFactory);
            return new DataTemplate { VisualTree = textBoxElementFactory };
        }

        /// <summary>
        /// Every binding that GetStringValueDataBinding builds in this class gets this rule, so the
        /// text box writes only text the rule accepts.
        /// </summary>
        public override ValidationRule GetValidationRule()
        {
            return new FloatValidationRule();
        }
    }
}
