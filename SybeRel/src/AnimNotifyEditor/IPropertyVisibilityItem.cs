namespace JalraRia.SybeRel.AnimNotifyEditor
{
    /// <summary>
    /// An entry of the table's "Property Columns" menu.
    /// </summary>
    public interface IPropertyVisibilityItem
    {
        string ShortName { get; }
        bool IsVisible { get; set; }
    }
}
