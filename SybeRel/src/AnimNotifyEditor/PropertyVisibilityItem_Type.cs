using System.Collections.Generic;
using System.Linq;
using JalraRia.SybeRel.Properties;

namespace JalraRia.SybeRel.AnimNotifyEditor
{
    /// <summary>
    /// A notify type in the table's "Property Columns" menu, holding one item per property name of
    /// that type. A null type name makes a separator with no items.
    /// </summary>
    public class PropertyVisibilityItem_Type : IPropertyVisibilityItem
    {
        private NotifyTable Table { get; set; }

        public string ShortName { get; private set; }
        public List<IPropertyVisibilityItem> Children { get; private set; }

        /// <summary>
        /// Checked when all of the type's properties show as columns; checking it shows them all.
        /// </summary>
        public bool IsVisible
        {
            get { return Children.Count > 0 && Children.All(x => x.IsVisible); }
            set { Children.ForEach(x => x.IsVisible = value); }
        }

        public PropertyVisibilityItem_Type(string typeName, NotifyTable table)
        {
            Table = table;
            ShortName = typeName;
            Children = table.AvailableProperties
                .Where(x => typeName != null && x.ParentAnimNotify.ActualTypeName == typeName)
                .GroupBy(x => x.Name)
                .Select(x => (IPropertyVisibilityItem)new PropertyVisibilityItem(x.First(), Settings.Default.DesiredPropertyNames.Contains(x.Key), this))
                .ToList();
        }

        public void OnVisibilityChanged()
        {
            Table.OnColumnVisibilityChanged();
        }
    }
}
