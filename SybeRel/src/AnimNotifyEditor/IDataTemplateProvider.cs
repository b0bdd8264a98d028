using System.Windows;

namespace JalraRia.SybeRel.AnimNotifyEditor
{
    /// <summary>
    /// Gives the cell template of a property column of the notify table.
    /// </summary>
    public interface IDataTemplateProvider
    {
        DataTemplate GetDataTemplate();
    }
}
