using System;
using System.Text;
using JalraRia.SybeRel.AnimNotifyEditor;

namespace JalraRia.QuariTo.AnimNotifyEditor
{
    internal class NTPropertySerializer : IPropertySerializer
    {
        public NTPropertySerializer()
        {
        }

        /// <summary>
        /// One "Name=Value" line per editable property of the notify or condition. The name is left
        /// out: a pasted notify keeps its own.
        /// </summary>
        public virtual string Serialize( object target )
        {
            StringBuilder data = new StringBuilder();
            foreach ( BaseObjectProperty property in GetObjectProperties( target ).Values )
            {
                if ( property.IsEditable && !String.Equals( property.Name, "Name", StringComparison.OrdinalIgnoreCase ) )
                {
                    data.Append( property.Name ).Append( '=' ).Append( property.StringValue ).Append( '\n' );
                }
            }
            return data.ToString();
        }

        /// <summary>
        /// Sets the properties of the notify or condition from the lines Serialize gives.
        /// </summary>
        public virtual void Deserialize( string data, object target )
        {
            ObjectPropertyDictionary properties = GetObjectProperties( target );
            foreach ( string line in data.Split( new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries ) )
            {
                int separator = line.IndexOf( '=' );
                properties[ line.Substring( 0, separator ) ].StringValue = line.Substring( separator + 1 );
            }
        }

        private static ObjectPropertyDictionary GetObjectProperties( object target )
        {
            IAnimNotifyCondition condition = target as IAnimNotifyCondition;
            return condition != null ? condition.ObjectProperties : ( ( IAnimNotify )target ).ObjectProperties;
        }
    }
}
