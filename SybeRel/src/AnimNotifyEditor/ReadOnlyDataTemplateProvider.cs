/*
 * Builds a data template whose visual tree is a TextBox bound through the base string-value
 * binding. It applies the base default text box settings and a context menu from resources, then
 * makes the box read-only.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace JalraRia.SybeRel.AnimNotifyEditor
{
    public class ReadOnlyDataTemplateProvider : DefaultDataTemplateProvider
    {
        public ReadOnlyDataTemplateProvider(string objectName, string metaData)
            : base(objectName, metaData)
        {
        }

        public override DataTemplate GetDataTemplate()
        {
            var textBoxElementFactory = new FrameworkElementFactory(typeof(TextBox));
            {
                textBoxElementFactory.SetBinding(TextBox.TextProperty, GetStringValueDataBinding());
                // SetResourceReference resolves the key dynamically, so the menu is found in the
                // resource tree of the built element and follows later changes to that resource.
                textBoxElementFactory.SetResourceReference(FrameworkElement.ContextMenuProperty,
                    "EmbeddedControlContextMenu");
                SetDefaultTextBoxValues(textBoxElementFactory);
                // A read-only TextBox still lets the user select and copy the text, but not edit
                // it.
                textBoxElementFactory.SetValue(TextBoxBase.IsReadOnlyProperty, true);
            }
            return new DataTemplate {VisualTree = textBoxElementFactory};
        }
    }
}
