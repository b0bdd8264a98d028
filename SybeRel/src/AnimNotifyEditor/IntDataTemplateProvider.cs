/*
 * Keeps the base provider's data template but returns a new IntValidationRule from
 * GetValidationRule, so entered values are checked by that rule.
 */
using System.Windows.Controls;

namespace JalraRia.SybeRel.AnimNotifyEditor
{
    public class IntDataTemplateProvider : DefaultDataTemplateProvider
    {
        public IntDataTemplateProvider(string objectName, string metaData)
            : base(objectName, metaData)
        {
        }

        public override ValidationRule GetValidationRule()
        {
            return new IntValidationRule();
        }
    }
}
