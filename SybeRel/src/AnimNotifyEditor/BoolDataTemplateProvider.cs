/*
 * Supplies a data template whose visual tree is a single CheckBox, overriding the base provider's
 * GetDataTemplate and binding the check state through the base class's GetStringValueDataBinding.
 */
using System.Windows;
using System.Windows.Controls;

namespace JalraRia.SybeRel.AnimNotifyEditor
{
    public class BoolDataTemplateProvider : DefaultDataTemplateProvider
    {
        public BoolDataTemplateProvider(string objectName, string metaData)
            : base(objectName, metaData)
        {
        }

        public override DataTemplate GetDataTemplate()
        {
            // The factory describes the element, so each use of the template builds its own
            // CheckBox.
            var checkboxElementFactory = new FrameworkElementFactory(typeof (CheckBox));
            {
                checkboxElementFactory.SetBinding(CheckBox.IsCheckedProperty, GetStringValueDataBinding());
            }
            return new DataTemplate {VisualTree = checkboxElementFactory};
        }
    }
}
