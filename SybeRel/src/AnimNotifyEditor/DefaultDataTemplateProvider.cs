using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace JalraRia.SybeRel.AnimNotifyEditor
{
    /// <summary>
    /// Shows the value in a text box bound to the property's StringValue. Each key stroke writes
    /// the value, so the edits of one text box combine into one undo step.
    /// </summary>
    public class DefaultDataTemplateProvider : IDataTemplateProvider
    {
        /// <summary>
        /// The binding path of the property on a row, e.g. "ObjectProperties[Time]".
        /// </summary>
        protected string ObjectName { get; private set; }
        protected string MetaData { get; private set; }

        public DefaultDataTemplateProvider(string objectName, string metaData)
        {
            ObjectName = objectName;
            MetaData = metaData;
        }

        public virtual DataTemplate GetDataTemplate()
        {
            var textBoxElementFactory = new FrameworkElementFactory(typeof(TextBox));
            textBoxElementFactory.SetBinding(TextBox.TextProperty, GetStringValueDataBinding());
            SetDefaultTextBoxValues(textBoxElementFactory);
            return new DataTemplate { VisualTree = textBoxElementFactory };
        }

        /// <summary>
        /// A value the rule rejects is not written to the property. Null accepts any text.
        /// </summary>
        public virtual ValidationRule GetValidationRule()
        {
            return null;
        }

        protected Binding GetStringValueDataBinding()
        {
            var binding = new Binding(string.Format("{0}.StringValue", ObjectName))
            {
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
            };
            ValidationRule rule = GetValidationRule();
            if (rule != null)
            {
                binding.ValidationRules.Add(rule);
            }
            return binding;
        }

        protected void SetDefaultTextBoxValues(FrameworkElementFactory textBoxElementFactory)
        {
            textBoxElementFactory.SetValue(TextBoxBase.IsReadOnlyProperty, false);
        }
    }
}
