using System.Windows.Controls;

namespace JalraRia.SybeRel.AnimNotifyEditor
{
    /// <summary>
    /// The list of layer rows; several layers can be selected at once.
    /// </summary>
    public class TimelineListView : ListBox
    {
        public TimelineListView()
        {
            SelectionMode = SelectionMode.Extended;
        }
    }
}
