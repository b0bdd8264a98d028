/*
 * Wraps an IAnimNotify, passing its name, timing, comment, layer and property members straight
 * through, and adds view state for selection and highlighting. The display colour comes from
 * AnimNotifyDisplayOptions by the wrapped notify's type name, and selection picks a border
 * thickness of 2 or 0. Setting IsSelected or IsHighlighted raises change events for the derived
 * TypeColor and CurrentBorderThickness so bound views read them again.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace JalraRia.SybeRel.AnimNotifyEditor
{
    /// <summary>
    /// This class provides basic styling for an AnimNotify, such as type based
    /// colours.
    /// </summary>
    public class AnimNotifyDecorator : IAnimNotifyDecorator
    {
        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        /// <summary>
        /// The "actual" AnimNotify we decorate
        /// </summary>
        public IAnimNotify ActualNotify { get; protected set; }

        private bool isSelected;
        private bool isHighlighted;

        /// <summary>
        /// Looked up on every access rather than cached, so each TypeColor read performs a fresh
        /// lookup by type name.
        /// </summary>
        public AnimNotifyDisplayOptions DisplayOptions { get { return AnimNotifyDisplayOptions.GetByType(ActualNotify.ActualTypeName); } }

        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                // There is no equality check, so every assignment raises both notifications even
                // when the value is unchanged.
                isSelected = value;

                // Change colour
                NotifyPropertyChanged("TypeColor");

                // Change thickness
                NotifyPropertyChanged("CurrentBorderThickness");
            }
        }

        public bool IsHighlighted
        {
            get
            {
                return isHighlighted;
            }
            set
            {
                isHighlighted = value;
                // TypeColor reads only the display options, so this notification makes bound views
                // re-read a value that depends on the notify's type alone.
                NotifyPropertyChanged("TypeColor");
            }
        }

        /// <summary>
        /// The display color for this anim notify's type.
        /// </summary>
        public Color TypeColor 
        {
            get 
            { 
                return DisplayOptions.Color; 
            }
        }

        /// <summary>
        /// The thickness of this notify's border.
        /// Depends on whether the notify is selected or not.
        /// </summary>
        public Thickness CurrentBorderThickness
        {
            get
            {
                // A selected notify gets a uniform 2.0 border on all four sides; an unselected one
                // gets none.
                if (IsSelected)
                    return new Thickness(2.0);
                else
                    return new Thickness(0.0);
            }
        }

        public AnimNotifyDecorator(IAnimNotify actualNotify)
        {
            // The flags are set before the null check, which is harmless because a new object has
            // no PropertyChanged subscribers yet.
            IsSelected = false;
            IsHighlighted = false;

            if (actualNotify == null)
                throw new ArgumentNullException("actualNotify");

            ActualNotify = actualNotify;
        }

        #region IAnimEvent Implementation

        public string Name
        {
            get { return ActualNotify.Name; }
        }

        /// <summary>
        /// Setters write through to the wrapped notify, so changes land on the underlying object
        /// and the decorator raises no change event of its own.
        /// </summary>
        public float Time 
        { 
            get { return ActualNotify.Time; }
            set { ActualNotify.Time = value; }
        }

        public float Duration 
        { 
            get { return ActualNotify.Duration; }
            set { ActualNotify.Duration = value; }
        }

        public string Comment 
        { 
            get { return ActualNotify.Comment; }
            set { ActualNotify.Comment = value; }
        }

        public int LayerId 
        { 
            get { return ActualNotify.LayerId; }
            set { ActualNotify.LayerId = value; }
        }

        /// <summary>
        /// The type name of the decorated notify.
        /// </summary>
        public string ActualTypeName 
        { 
            get { return ActualNotify.ActualTypeName; }
        }

        public ObjectPropertyDictionary ObjectProperties
        {
            get { return ActualNotify.ObjectProperties; }
        }

        #endregion

        /// <summary>
        /// Always false; the setter ignores the value it is given.
        /// </summary>
        public bool IsTransient
        {
            get
            {
                return false;
            }
            set
            {
                // do nothing; this cannot return true
            }
        }
    }
}
