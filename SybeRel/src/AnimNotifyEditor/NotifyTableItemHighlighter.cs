using System;
using System.Linq;
using System.Windows.Controls;

namespace JalraRia.SybeRel.AnimNotifyEditor
{
    /// <summary>
    /// The one notify highlighted in the notify table (or none): marks its row and tells of every
    /// change.
    /// </summary>
    public class NotifyTableItemHighlighter
    {
        private ListView listView;
        private IAnimNotify highlighted;

        public event Action HighlightChanged = () => { };

        public IAnimNotify Highlighted
        {
            get { return highlighted; }
            set
            {
                if (highlighted == value)
                {
                    return;
                }
                highlighted = value;
                if (listView != null)
                {
                    foreach (IAnimNotifyDecorator row in listView.Items.OfType<IAnimNotifyDecorator>())
                    {
                        row.IsHighlighted = row.ActualNotify == value;
                    }
                }
                HighlightChanged();
            }
        }

        /// <summary>
        /// Called whenever the table builds its grid view.
        /// </summary>
        public void SetView(ListView listView, GridView gridView)
        {
            this.listView = listView;
        }
    }
}
