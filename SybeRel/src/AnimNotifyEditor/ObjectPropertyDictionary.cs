/*
 * Holds BaseObjectProperty objects keyed by their Name, and creates the backing dictionary lazily
 * on first use. A lookup by name never returns null: an unknown name yields an InvalidProperty
 * placeholder. The placeholder reports itself disabled, has an empty value and metadata, and drops
 * writes, so callers can read any name without checking first.
 */
using System;
using System.Collections.Generic;

namespace JalraRia.SybeRel.AnimNotifyEditor
{
    public class ObjectPropertyDictionary
    {
        private Dictionary<string, BaseObjectProperty> InternalDictionary
        {
            get
            {
                if (internalDictionary == null)
                {
                    internalDictionary = new Dictionary<string, BaseObjectProperty>();
                }

                return internalDictionary;
            }
        }

        private Dictionary<string, BaseObjectProperty> internalDictionary;

        public IEnumerable<string> Keys
        {
            get { return InternalDictionary.Keys; }
        }

        public IEnumerable<BaseObjectProperty> Values
        {
            get { return InternalDictionary.Values; }
        }

        public void Add(BaseObjectProperty property)
        {
            // Keys come from property.Name, so a second property with the same name makes
            // Dictionary.Add throw ArgumentException, and a null name throws
            // ArgumentNullException.
            InternalDictionary.Add(property.Name, property);
        }

        /// <summary>
        /// Gets the ObjectProperty that matches propertyName
        /// </summary>
        public BaseObjectProperty this[string propertyName]
        {
            get
            {
                BaseObjectProperty property;
                if (InternalDictionary.TryGetValue(propertyName, out property))
                {
                    return property;
                }
                else
                {
                    // A new placeholder is built on every miss and is not stored, so two lookups
                    // of the same unknown name return different objects.
                    return new InvalidProperty(propertyName);
                }
            }
        }

        public class InvalidProperty : BaseObjectProperty
        {
            string name = "";

            public InvalidProperty(string propertyName)
            {
                name = propertyName;
            }

            public override string Name
            {
                get { return name; }
            }

            public override string StringValue
            {
                get
                {
                    return string.Empty;
                }
                // Assignments are ignored, so edits to a missing property are silently lost.
                set
                {
                }
            }

            public override string MetaData
            {
                get
                {
                    return string.Empty;
                }
            }

            public override bool IsEnabled
            {
                get { return false; }
            }

            public override Type TypeRepresented
            {
                get { return typeof(string); }
            }
        }
    }
}
