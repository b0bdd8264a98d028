/*
 * Wraps one BaseObjectProperty as a visibility toggle and exposes its name both alone and
 * qualified by its parent anim notify. Setting IsVisible stores the flag, informs the owning
 * PropertyVisibilityItem_Type if one was given, then raises PropertyChanged.
 */
using System;
using System.ComponentModel;

namespace JalraRia.SybeRel.AnimNotifyEditor
{
    public class PropertyVisibilityItem : IPropertyVisibilityItem, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private PropertyVisibilityItem_Type ParentType { get; set; }
        private BaseObjectProperty Property { get; set; }
 
        public string ShortName { get { return Property.Name; } }
        /// <summary>
        /// For a property "Volume" on a notify named "PlaySound", this yields "PlaySound.Volume".
        /// </summary>
        public string FullName { get { return String.Format("{0}.{1}", Property.ParentAnimNotify.Name, this.ShortName); } }

        private bool isVisible;
        public bool IsVisible 
        { 
            get 
            { 
                return isVisible; 
            } 
            set 
            { 
                isVisible = value; 
                if (ParentType != null)
                {
                    // The parent is told after the new value is stored, so it already reads the
                    // updated flag.
                    ParentType.OnVisibilityChanged();
                }
                NotifyPropertyChanged("IsVisible");
            } 
        }

        public PropertyVisibilityItem(BaseObjectProperty property, bool isVisible, PropertyVisibilityItem_Type parentType)
        {
            this.Property = property;
            this.ParentType = parentType;
            // Assigns the backing field directly, so the initial value neither calls the parent
            // nor raises PropertyChanged.
            this.isVisible = isVisible;
        }
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

    }
}
