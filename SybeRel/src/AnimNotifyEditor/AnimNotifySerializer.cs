/*
 * Converts animation notifies to XML text with DataContractSerializer and back, and can rebuild
 * live notifies on an animation sequence from that text. Serialize wraps the input in
 * SerializedAnimNotifyList, which flattens each notify into a type name and a name-to-string
 * property map; when full serialization is asked for, each entry also gets a raw token from the
 * context's PropertySerializer. Conditional notifies also record their child and their condition.
 * Deserialize parses the XML back into that list, and the overload given a sequence passes it to
 * CreateNotifies. CreateNotifies creates the notifies on the sequence, then replays raw data, flat
 * properties and times onto them. Times can be shifted so the earliest entry lands on a requested
 * start time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;
using JalraRia.SybeRel.AnimNotifyEditor;

namespace JalraRia.SybeRel.AnimNotifyEditor
{
    /// <summary>
    /// Class for serializing AnimNotify instances to XML and deserializing them.
    /// </summary>
    public static class AnimNotifySerializer
    {
        /// <summary>
        /// The namespace the serializer would take by default, given so that it need not read the
        /// assembly's attributes (Mono cannot read the WPF ones).
        /// </summary>
        private const string DataNamespace = "http://schemas.datacontract.org/2004/07/JalraRia.SybeRel.AnimNotifyEditor";

        /// <summary>
        /// Root object that DataContractSerializer writes and reads. Only serializedNotifies is a
        /// data member, and the serializer does not run constructors for data contract types. So
        /// the context and the full-serialization flag exist only while serializing, and stay null
        /// and false in a list read back from XML.
        /// </summary>
        [DataContract(Namespace = DataNamespace)]
        [KnownType(typeof(SerializedAnimNotify))]
        [KnownType(typeof(SerializedAnimNotifyConditional))]
        public class SerializedAnimNotifyList : IEnumerable<SerializedAnimNotify>
        {
            [DataMember]
            private List<SerializedAnimNotify> serializedNotifies;

            private bool DoFullSerialisation { get; set; }
            private IAnimNotifyEditorContext EditorContext { get; set; }

            /// <summary>
            /// Smallest Time among the entries, or null when the list is empty. Each Time is parsed
            /// from the entry's "Time" property, so entries at 2.5, 1.0 and 3.0 return 1.0.
            /// </summary>
            public float? MinTime
            {
                get
                {
                    if( serializedNotifies.Count == 0 )
                    {
                        return null;
                    }
                    float minTime = serializedNotifies[ 0 ].Time;
                    for( int i = 1; i < serializedNotifies.Count; ++i )
                    {
                        if( serializedNotifies[ i ].Time < minTime )
                        {
                            minTime = serializedNotifies[ i ].Time;
                        }
                    }
                    return minTime;
                }
            }

            /// <summary>
            /// Defaults to full serialization, so each entry also carries PropertySerializer
            /// tokens.
            /// </summary>
            public SerializedAnimNotifyList( IAnimNotifyEditorContext context )
                : this( context, true )
            {
            }

            public SerializedAnimNotifyList( IAnimNotifyEditorContext context, bool doFullSerialization )
            {
                EditorContext = context;
                DoFullSerialisation = doFullSerialization;
                serializedNotifies = new List<SerializedAnimNotify>();
            }

            /// <summary>
            /// Flattens the notifies in input order. Entries implementing IAnimNotifyConditional
            /// become SerializedAnimNotifyConditional, and all others become plain
            /// SerializedAnimNotify.
            /// </summary>
            public SerializedAnimNotifyList( IEnumerable<IAnimNotify> notifies,
                         IAnimNotifyEditorContext context,
                         bool doFullSerialization )
                : this( context, doFullSerialization )
            {
                foreach( IAnimNotify notify in notifies )
                {
                    SerializedAnimNotify serialNotify = null;
                    if( notify is IAnimNotifyConditional )
                    {
                        IAnimNotifyConditional conditionalNotify = ( IAnimNotifyConditional )notify;
                        // Full serialization asks the PropertySerializer for three separate
                        // tokens: one for the conditional, one for its child and one for its
                        // condition. Otherwise all three raw strings are empty and only the flat
                        // property maps are kept.
                        if( DoFullSerialisation )
                        {
                            string notifyToken = context.PropertySerializer.Serialize( conditionalNotify );
                            string childToken = context.PropertySerializer.Serialize( conditionalNotify.Child );
                            string conditionalToken = context.PropertySerializer.Serialize( conditionalNotify.Condition );
                            serialNotify = new SerializedAnimNotifyConditional( conditionalNotify, notifyToken, childToken, conditionalToken );
                        }
                        else
                        {
                            serialNotify = new SerializedAnimNotifyConditional( conditionalNotify, String.Empty, String.Empty, String.Empty );
                        }
                    }
                    else
                    {
                        if( DoFullSerialisation )
                        {
                            serialNotify = new SerializedAnimNotify( notify, context.PropertySerializer.Serialize( notify ) );
                        }
                        else
                        {
                            serialNotify = new SerializedAnimNotify( notify, String.Empty );
                        }
                    }
                    serializedNotifies.Add( serialNotify );
                }
            }

            /// <summary>
            /// Enumerates entries in the order they were added or read; Deserialize relies on this
            /// order when pairing time values with entries.
            /// </summary>
            public IEnumerator<SerializedAnimNotify> GetEnumerator()
            {
                return serializedNotifies.GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return serializedNotifies.GetEnumerator();
            }
        }

        /// <summary>
        /// One notify in serialized form: its type name, its properties as name-to-string pairs,
        /// and an optional raw token from the PropertySerializer.
        /// </summary>
        [DataContract(Namespace = DataNamespace)]
        public class SerializedAnimNotify
        {
            [DataMember]
            private string actualTypeName;

            [DataMember]
            private Dictionary<string, string> objectProperties;

            [DataMember]
            public string RawPropertyData { get; private set; }

            public string ActualTypeName
            {
                get
                {
                    return actualTypeName;
                }
            }
            public Dictionary<string, string> ObjectProperties
            {
                get
                {
                    return objectProperties;
                }
            }
            /// <summary>
            /// Not a data member, so it is set only by the constructor that takes a notify and is
            /// null on entries read from XML.
            /// </summary>
            public IAnimNotify Notify { get; private set; }

            /// <summary>
            /// Parsed on every read from the "Time" property. It throws if the map has no such key
            /// or the text does not parse as a float.
            /// </summary>
            public float Time
            {
                get
                {
                    return float.Parse( ObjectProperties[ "Time" ] );
                }
            }

            /// <summary>
            /// Read the same way from the "LayerId" property, with the same failure cases.
            /// </summary>
            public int LayerId
            {
                get
                {
                    return int.Parse( ObjectProperties[ "LayerId" ] );
                }
            }

            public SerializedAnimNotify()
            {
                Notify = null;
                this.actualTypeName = string.Empty;
                this.objectProperties = new Dictionary<string, string>();
            }

            /// <summary>
            /// Copies every property's StringValue keyed by its Name; if two properties share a
            /// name, the later one wins.
            /// </summary>
            public SerializedAnimNotify( IAnimNotify notify, string rawPropertyData )
            {
                Notify = notify;
                this.actualTypeName = notify.ActualTypeName;
                this.objectProperties = new Dictionary<string, string>();
                foreach( BaseObjectProperty prop in Notify.ObjectProperties.Values )
                {
                    this.objectProperties[ prop.Name ] = prop.StringValue;
                }
                RawPropertyData = rawPropertyData;
            }
        }

        /// <summary>
        /// Serialized form of a conditional notify. The base fields describe the conditional
        /// itself, and parallel fields hold the child notify's and the condition's type names,
        /// property maps and raw tokens.
        /// </summary>
        [DataContract(Namespace = DataNamespace)]
        public class SerializedAnimNotifyConditional : SerializedAnimNotify
        {
            [DataMember]
            private string actualChildTypeName;

            [DataMember]
            private Dictionary<string, string> childObjectProperties;

            [DataMember]
            public string ChildRawPropertyData { get; private set; }

            public string ActualChildTypeName
            {
                get
                {
                    return actualChildTypeName;
                }
            }
            public Dictionary<string, string> ChildObjectProperties
            {
                get
                {
                    return childObjectProperties;
                }
            }

            [DataMember]
            private string actualConditionalTypeName;

            [DataMember]
            private Dictionary<string, string> conditionalObjectProperties;

            [DataMember]
            public string ConditionalRawPropertyData { get; private set; }

            public string ActualConditionalTypeName
            {
                get
                {
                    return actualConditionalTypeName;
                }
            }
            public Dictionary<string, string> ConditionalObjectProperties
            {
                get
                {
                    return conditionalObjectProperties;
                }
            }

            /// <summary>
            /// Like Notify, set only when built from a live conditional and null after reading from
            /// XML.
            /// </summary>
            public IAnimNotify ChildNotify { get; private set; }

            public SerializedAnimNotifyConditional()
                : base()
            {
                ChildNotify = null;
                this.actualChildTypeName = string.Empty;
                this.childObjectProperties = new Dictionary<string, string>();
                this.conditionalObjectProperties = new Dictionary<string, string>();
                this.actualConditionalTypeName = string.Empty;
            }

            /// <summary>
            /// The base constructor records the conditional's own properties first; the child and
            /// the condition are then recorded separately.
            /// </summary>
            public SerializedAnimNotifyConditional( IAnimNotifyConditional notify,
                                                                           string rawPropertyData,
                                                                           string rawChildPropertyData,
                                                                           string rawConditionalData )
                : base( notify, rawPropertyData )
            {
                ChildNotify = notify.Child;
                this.actualChildTypeName = ChildNotify.ActualTypeName;
                this.childObjectProperties = new Dictionary<string, string>();
                foreach( BaseObjectProperty prop in ChildNotify.ObjectProperties.Values )
                {
                    // The child's Time, Comment and Duration are left out. On paste, those child
                    // values are therefore not overwritten from this map and keep what creation
                    // and the raw token gave them.
                    if( prop.Name != "Time" && prop.Name != "Comment" && prop.Name != "Duration" )
                    {
                        this.childObjectProperties[ prop.Name ] = prop.StringValue;
                    }
                }

                ChildRawPropertyData = rawChildPropertyData;

                this.conditionalObjectProperties = new Dictionary<string, string>();
                // The condition's properties are all copied, with no names excluded.
                foreach( BaseObjectProperty prop in notify.Condition.ObjectProperties.Values )
                {
                    this.conditionalObjectProperties[ prop.Name ] = prop.StringValue;
                }

                ConditionalRawPropertyData = rawConditionalData;
            }
        }

        /// <summary>
        /// Single-notify shortcut that defaults to full serialization.
        /// </summary>
        public static string Serialize( IAnimNotify notify,
                                                               IAnimNotifyEditorContext context )
        {
            return Serialize( notify, context, true );
        }

        public static string Serialize( IAnimNotify notify,
                                                               IAnimNotifyEditorContext context,
                                                               bool doFullSerialization )
        {
            // Wraps the one notify in a list, so the output has the same shape as a multi-notify
            // copy and reads back through the same Deserialize paths.
            return Serialize( new List<IAnimNotify> { notify }, context, doFullSerialization );
        }

        public static string Serialize( IEnumerable<IAnimNotify> notifies,
                                                               IAnimNotifyEditorContext context )
        {
            return Serialize( notifies, context, true );
        }

        /// <summary>
        /// Builds the SerializedAnimNotifyList, which calls the PropertySerializer when
        /// doFullSerialization is true. It then writes the list as XML into a StringWriter and
        /// returns the accumulated text.
        /// </summary>
        public static string Serialize( IEnumerable<IAnimNotify> notifies,
                                                               IAnimNotifyEditorContext context,
                                                               bool doFullSerialization )
        {
            StringWriter builder = new StringWriter();
            XmlTextWriter textWriter = new XmlTextWriter( builder );

            DataContractSerializer dataContractSerializer
                = new DataContractSerializer( typeof( SerializedAnimNotifyList ) );

            dataContractSerializer.WriteObject( textWriter, new SerializedAnimNotifyList( notifies, context, doFullSerialization ) );

            return builder.ToString();
        }

        /// <summary>
        /// Parses the text without creating any notifies. Returns null for null or empty input, or
        /// when the serializer throws SerializationException.
        /// </summary>
        public static SerializedAnimNotifyList Deserialize( string data )
        {
            if( string.IsNullOrEmpty( data ) )
            {
                return null;
            }
            StringReader reader = new StringReader( data );
            XmlTextReader textReader = new XmlTextReader( reader );
            // Clearing the resolver stops the reader from fetching external resources, such as
            // DTDs, that the text refers to.
            textReader.XmlResolver = null;

            DataContractSerializer dataContractSerializer
                = new DataContractSerializer( typeof( SerializedAnimNotifyList ) );
            try
            {
                return ( SerializedAnimNotifyList )dataContractSerializer.ReadObject( textReader );
            }
            catch( SerializationException )
            {
            }
            return null;
        }

        /// <summary>
        /// Pastes without moving times, so each notify keeps its serialized Time.
        /// </summary>
        public static List<IAnimNotify> Deserialize( string data,
                                                     IAnimSequence parentAnimSequence,
                                                     IAnimNotifyEditorContext context,
                                                     int layerId )
        {
            return Deserialize( data, parentAnimSequence, context, layerId, null );
        }

        /// <summary>
        /// Returns null for null or empty text, for a SerializationException while reading, or for
        /// a list with no entries. Otherwise returns the created notifies, non-conditional ones
        /// first and conditional ones after.
        /// </summary>
        public static List<IAnimNotify> Deserialize( string data,
                                                     IAnimSequence parentAnimSequence,
                                                     IAnimNotifyEditorContext context,
                                                     int layerId,
                                                     float? timeStart )
        {
            if( string.IsNullOrEmpty( data ) )
            {
                return null;
            }
            StringReader reader = new StringReader( data );
            XmlTextReader textReader = new XmlTextReader( reader );
            textReader.XmlResolver = null;

            DataContractSerializer dataContractSerializer
                = new DataContractSerializer( typeof( SerializedAnimNotifyList ) );
            SerializedAnimNotifyList list = null;
            try
            {
                list = ( SerializedAnimNotifyList )dataContractSerializer.ReadObject( textReader );
            }
            catch( SerializationException )
            {
                return null;
            }
            if( list.Count() == 0 )
            {
                return null;
            }
            List<IAnimNotify> added = new List<IAnimNotify>();
            if( timeStart != null )
            {
                float? min = list.MinTime;
                if( min == null )
                {
                    throw new ApplicationException( "Failed to find minimum time of serialized notifies" );
                }
                // Shift that moves the earliest entry onto timeStart while keeping the spacing.
                // Entries at 1.5 and 3.0 with timeStart 10 give a translation of 8.5 and times
                // 10.0 and 11.5.
                float translation = timeStart.Value - min.Value;
                // Times go in the order CreateNotifies takes them: the non-conditional entries
                // first, then the conditional ones, each in list order (OrderBy is stable).
                IEnumerable<float> times = list.OrderBy( x => x is SerializedAnimNotifyConditional ).Select( x => x.Time + translation );
                added.AddRange( CreateNotifies( list, parentAnimSequence, context, layerId, times ) );
            }
            else
            {
                added.AddRange( CreateNotifies( list, parentAnimSequence, context, layerId, null ) );
            }
            return added;
        }

        /// <summary>
        /// Creates notifies on parentAnimSequence from the entries, all on layerId, then restores
        /// their state. When times is given, it must list the non-conditional entries first and the
        /// conditional ones after, each in list order. When it is null, each entry's own Time is
        /// used.
        /// </summary>
        private static IEnumerable<IAnimNotify> CreateNotifies( IEnumerable<SerializedAnimNotify> serializedNotifies,
                                                               IAnimSequence parentAnimSequence,
                                                               IAnimNotifyEditorContext context,
                                                               int layerId,
                                                               IEnumerable<float> times )
        {
            SerializedAnimNotify[] nonConditional = serializedNotifies.Where( x => ( !( x is SerializedAnimNotifyConditional ) ) ).ToArray();
            IEnumerable<string> names = nonConditional.Select( x => x.ActualTypeName );
            IEnumerable<float> itimes = ( times == null ) ? nonConditional.Select( x => x.Time ) : times;

            // One copy of layerId per time value, for the batched AddNotifies call.
            List<int> layerIds = new List<int>();
            for( int i = 0; i < itimes.Count(); ++i )
            {
                layerIds.Add( layerId );
            }

            // Non-conditional notifies are created in one batch. The loop below pairs the i-th
            // returned notify with the i-th entry, so it depends on AddNotifies returning notifies
            // in the order of names.
            IAnimNotify[] notifies = parentAnimSequence.AddNotifies( names, itimes, layerIds ).ToArray();
            for( int i = 0; i < nonConditional.Length; ++i )
            {
                IAnimNotify notify = notifies[ i ];
                SerializedAnimNotify serializedNotify = nonConditional[ i ];
                // The raw token is applied first and the flat values afterwards, so where both set
                // a property the flat value wins. A property named "name", in any letter case, is
                // never copied over.
                context.PropertySerializer.Deserialize( serializedNotify.RawPropertyData, notify );
                foreach( KeyValuePair<string, string> prop in serializedNotify.ObjectProperties )
                {
                    if( !String.Equals( prop.Key, "name", StringComparison.OrdinalIgnoreCase ) )
                    {
                        notify.ObjectProperties[ prop.Key ].StringValue = prop.Value;
                    }
                }
                // Set last because the property loop above also writes back the copied Time
                // string. This is where the translated time takes effect when timeStart was given.
                notify.Time = itimes.ElementAt( i );
            }

            {
                SerializedAnimNotifyConditional[] conditional =
                    serializedNotifies.Where( x => x is SerializedAnimNotifyConditional ).Cast<SerializedAnimNotifyConditional>().ToArray();
                // Skips the time values already used by the non-conditional entries, so the i-th
                // conditional entry gets the i-th value after them.
                itimes = ( times == null ) ? conditional.Select( x => x.Time ) : times.Skip( nonConditional.Length );

                if( serializedNotifies.Any() )
                {
                    // Each conditional is created from its child type and untranslated serialized
                    // Time, then added to AnimNotifies. Its state and final time are restored only
                    // in the next loop.
                    IAnimNotifyConditional[] conditionalNotifies = new IAnimNotifyConditional[ conditional.Length ];
                    for( int i = 0; i < conditionalNotifies.Count(); ++i )
                    {
                        SerializedAnimNotifyConditional serializedConditional = conditional[ i ];
                        conditionalNotifies[ i ] =
                            parentAnimSequence.CreateConditionalNotify( serializedConditional.ActualChildTypeName,
                                                                          serializedConditional.Time,
                                                                          layerId );
                        parentAnimSequence.AnimNotifies.Add( conditionalNotifies[ i ] );
                    }

                    for( int i = 0; i < conditionalNotifies.Length; ++i )
                    {
                        IAnimNotifyConditional conditionalNotify = conditionalNotifies[ i ];
                        SerializedAnimNotifyConditional serializedConditional = conditional[ i ];
                        // Restores the conditional itself, then its condition, then its child,
                        // each by raw token first and flat properties second. The condition's map
                        // is written without the name filter.
                        context.PropertySerializer.Deserialize( serializedConditional.RawPropertyData, conditionalNotify );
                        foreach( KeyValuePair<string, string> prop in serializedConditional.ObjectProperties )
                        {
                            if( !String.Equals( prop.Key, "name", StringComparison.OrdinalIgnoreCase ) )
                            {
                                conditionalNotify.ObjectProperties[ prop.Key ].StringValue = prop.Value;
                            }
                        }
                        context.PropertySerializer.Deserialize( serializedConditional.ConditionalRawPropertyData, conditionalNotify.Condition );
                        foreach( KeyValuePair<string, string> prop in serializedConditional.ConditionalObjectProperties )
                        {
                            conditionalNotify.Condition.ObjectProperties[ prop.Key ].StringValue = prop.Value;
                        }
                        context.PropertySerializer.Deserialize( serializedConditional.ChildRawPropertyData, conditionalNotify.Child );
                        foreach( KeyValuePair<string, string> prop in serializedConditional.ChildObjectProperties )
                        {
                            if( !String.Equals( prop.Key, "name", StringComparison.OrdinalIgnoreCase ) )
                            {
                                conditionalNotify.Child.ObjectProperties[ prop.Key ].StringValue = prop.Value;
                            }
                        }
                        // As with the plain notifies, the final time is set after all property
                        // writeback.
                        conditionalNotify.Time = itimes.ElementAt( i );
                    }
                    // Conditional notifies are appended after the batch, matching the order of the
                    // time values.
                    notifies = notifies.Concat( conditionalNotifies ).ToArray();
                }
            }

            return notifies;
        }
    }
}
