using JalraRia.SybeRel.AnimNotifyEditor;
using JalraRia.SybeRel;
using System;
using System.Runtime.InteropServices;

namespace JalraRia.QuariTo.AnimNotifyEditor
{
    #region Object property class definitions

    class NTObjectProperty_Int : NTObjectProperty_Base
    {
        #region Implementation of ObjectPropertyBase

        public override Type TypeRepresented
        {
            get { return typeof(int); }
        }

        #endregion //  Implementation of ObjectPropertyBase
    }

    class NTObjectProperty_Bool : NTObjectProperty_Base
    {
        #region Implementation of ObjectPropertyBase

        public override Type TypeRepresented
        {
            get { return typeof(bool); }
        }

        #endregion // Implementation of ObjectPropertyBase
    }

    class NTObjectProperty_Float : NTObjectProperty_Base
    {
        #region Implementation of ObjectPropertyBase

        public override Type TypeRepresented
        {
            get { return typeof(float); }
        }

        #endregion // Implementation of ObjectPropertyBase
    }

    #endregion // Object property class definitions

    /// <summary>
    /// Object representation of a notify event. Events are the actual classes that developers add to the timeline. 
    /// </summary>
    class NTObjectProperty_EventWrapper : NTObjectProperty_Base
    {
        #region Private functions
        private unsafe FAnimNotifyEvent* GetNotifyEvent()
        {
            // Reads the notify array at a fixed byte offset 0x40 into the sequence, so this
            // depends on the native UAnimSequence layout.
            NotifyEventArray* events = (NotifyEventArray*)(((byte*)m_parentSequence) + 0x40);
            // Linear search by notify pointer; the first event whose Notify matches is returned.
            for (int i = 0; i < events->Num; ++i)
            {
                FAnimNotifyEvent* evnt = ((FAnimNotifyEvent*)events->Data) + i;
                if (evnt->Notify == m_notify)
                {
                    return evnt;
                }
            }

            // Null when no event in the sequence refers to this notify, including when the array
            // is empty.
            return null;
        }
        #endregion

        public override string Name
        {
            get 
            {
                // The name is computed once from the wrapped member and cached; an undefined enum
                // value gives null, which is looked up again each time.
                if (m_name == null)
                {
                    m_name = Enum.GetName(typeof(MemberVar), m_memberVarToWrap);
                }
                return m_name;
            }
        }

        public override string MetaData
        {
            get { return string.Empty; }
        }

        public override Type TypeRepresented
        {
            get 
            {
                // Only Time, Duration and Comment are mapped; any other MemberVar value throws
                // here, so a new member needs a case added.
                switch (m_memberVarToWrap)
                {
                    case MemberVar.Time: return typeof(float);
                    case MemberVar.Duration: return typeof(float);
                    case MemberVar.Comment: return typeof(string);
                    default: throw new Exception("Unexpected value of m_memberVarToWrap");
                }
            }
        }

        /* Contents */
        private unsafe UAnimNotify* m_notify = null;
        private unsafe UAnimSequence* m_parentSequence = null;

        private MemberVar m_memberVarToWrap;
        private string m_name;
    }

    class NTObjectProperty_UObject : NTObjectProperty_Base
    {
        #region Implementation of ObjectPropertyBase
        public override string StringValue
        {
            // Writes are ignored, so the object reference shown is changed only through
            // ObjectValue.
            set { return; } // Don't need to do anything when the string value of a UObject is set
        }

        /// <summary>
        /// Object references are shown read-only in the editor.
        /// </summary>
        public override bool IsEditable
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return false; }
        }
        #endregion
    }
}
