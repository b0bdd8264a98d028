using System;
using System.ComponentModel;

namespace JalraRia.SybeRel.AnimNotifyEditor
{
    /// <summary>
    /// Abstract base class handling the listing of an anim notify object's
    /// properties.
    /// </summary>
    public abstract class BaseObjectProperty : IObjectProperty, INotifyPropertyChanged
    {
        /// <summary>
        /// Handlers receive the property that changed together with its previous and new string
        /// values.
        /// </summary>
        public delegate void StringValueChangedEventHandler(BaseObjectProperty property, string oldValue, string newValue);

        /// <summary>
        /// Event raised when the value of the property has changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate(object sender, PropertyChangedEventArgs e) {}; 

        /// <summary>
        /// Event raised when the value of the property has changed, a more
        /// convenient form for classes that understand the concrete type of this
        /// type being passed around - which is pretty much anywhere we work with
        /// this class.
        /// </summary>
        public event StringValueChangedEventHandler StringValueChanged = delegate(BaseObjectProperty property, string oldValue, string newValue) {};

        /// <summary>
        /// The name of the property, for use in the UI: e.g. AnimNotifyShowOnBones.
        /// </summary>
        public virtual string Name
        {
            // Every base member throws NotImplementedException, so a concrete property must
            // override each member the UI reads, or reading it fails at run time.
            get
            {
                // abstract
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Value of the property as a string.
        /// </summary>
        public virtual string StringValue
        {
            get
            {
                // abstract
                throw new NotImplementedException();
            }

            set
            {
                // abstract
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Meta data for the property, for use in the UI: e.g. Name=(Color(R,G,B)).
        /// </summary>
        public virtual string MetaData
        {
            get
            {
                // abstract
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Whether the property is enabled or not, for use in the UI.
        /// </summary>
        public virtual bool IsEnabled
        {
            get
            {
                // abstract
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Whether the property is editable or not, for use in the UI.
        /// </summary>
        public virtual bool IsEditable
        {
            get
            {
                // abstract
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Type of the AnimNotify represented by the property.
        /// </summary>
        public virtual Type TypeRepresented
        {
            get
            {
                // abstract
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// The parent anim notify this property belongs to.
        /// </summary>
        public virtual IAnimNotify ParentAnimNotify
        {
            get
            {
                // abstract
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Signal a change on both StringValue and such for anyone using the
        /// IObjectProperty interface, and the more convenient BaseObjectProperty
        /// interface.
        /// </summary>
        protected virtual void SignalStringValueChanged(string oldValue, string newValue)
        {
            // Both events start with an empty handler that cannot be removed from outside, so
            // neither is null here and no check is needed. StringValueChanged is raised before the
            // PropertyChanged notification for "StringValue".
            StringValueChanged(this, oldValue, newValue);
            PropertyChanged(this, new PropertyChangedEventArgs("StringValue"));
        }
    }
}
