namespace JalraRia.SybeRel.AnimNotifyEditor
{
    using System;

    /// <summary>
    /// Decorator clawss that attempts to simplify the access to the data within an AnimNotifyConditional. This class
    /// deals closely with the AnimTransientNotifyRepository to enable the load of the notify and its child type.
    /// </summary>
    public class AnimConditionalNotifyDecorator : AnimNotifyDecorator, IAnimNotifyConditional
    {
        /// <summary>
        /// Gets the under lying conditional notify's child.
        /// </summary>
        public IAnimNotify Child
        {
            // Casts on every read, so ActualNotify must still hold an IAnimNotifyConditional;
            // replacing it with a plain notify makes this throw InvalidCastException.
            get
            {
                return ((IAnimNotifyConditional)this.ActualNotify).Child;
            }
        }

        /// <summary>
        /// Initializes a new instance of the AnimConditionalNotifyDecorator class.
        /// </summary>
        /// <param name="actualNotify">Conditional notify into the loading decorator context around.</param>
        public AnimConditionalNotifyDecorator(IAnimNotifyConditional actualNotify)
            : base(actualNotify)
        {
            // Both flags start cleared, so a freshly loaded decorator shows as neither selected
            // nor highlighted.
            this.IsSelected = false;
            this.IsHighlighted = false;
            // The null check runs after the base constructor has already received the argument, so
            // the base sees null before this throw.
            if (actualNotify == null)
            {
                throw new ArgumentNullException("actualNotify");
            }

            this.ActualNotify = actualNotify;
        }

        /// <summary>
        /// Gets the object properties of the underlying conditional notify.
        /// </summary>
        public ObjectPropertyDictionary ConditionObjectProperties
        {
            get
            {
                return this.ActualNotify.ObjectProperties;
            }
        }

        /// <summary>
        /// Gets the actual notifys type separately to the suffixed type.
        /// </summary>
        public string ActualChildTypeName
        {
            // Reads through Child with no null check, so a conditional without a child throws
            // NullReferenceException here.
            get
            {
                return ((IAnimNotifyConditional)this.ActualNotify).Child.ActualTypeName;
            }
        }

        #region IAnimNotifyConditional

        /// <summary>
        /// Gets the condition object of this conditional notify.
        /// </summary>
        public IAnimNotifyCondition Condition
        {
            // Same cast as Child; the condition comes straight from the wrapped notify.
            get
            {
                return ((IAnimNotifyConditional)this.ActualNotify).Condition;
            }
        }

        #endregion
    }
}
