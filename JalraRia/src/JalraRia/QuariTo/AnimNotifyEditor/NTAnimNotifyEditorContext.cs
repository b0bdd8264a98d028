/*
 * Supplies the editor with wrapper lists of the host's loaded animation sets, skeletal meshes and
 * notify class names. Each list is built from Module1.GetObjectsOfClass on first read and cached
 * until Refresh sets it back to null. Refresh also disposes the set wrappers, and through them
 * their sequence wrappers, so the next read reflects the host's current objects. The context also
 * owns the native property window: IsPropertyWindowOpen creates it on demand,
 * UpdatePropertiesWindow fills it and Dispose destroys it.
 */
using System;
using System.Collections.Generic;

using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

using JalraRia.SybeRel;
using JalraRia.SybeRel.AnimNotifyEditor;

using msclr;

namespace JalraRia.QuariTo.AnimNotifyEditor
{
    internal partial class NTAnimNotifyEditorContext : IAnimNotifyEditorContext, IDisposable
    {
        private List<IAnimSet> m_animSets;
        private List<string> m_notifyTypes;
        private List<ISkeletalMesh> m_skelMeshes;
        /// <summary>
        /// Made on first read and kept across Refresh.
        /// </summary>
        private IPropertySerializer m_propertySerializer;
        /// <summary>
        /// Null until the property window is first opened; ReleaseResources destroys it and nulls
        /// the pointer.
        /// </summary>
        private unsafe NTPropertyEditorFrame* m_propertyWindow;

        public virtual IPropertySerializer PropertySerializer
        {
            get
            {
                if ( m_propertySerializer == null )
                {
                    m_propertySerializer = new NTPropertySerializer();
                }

                return m_propertySerializer;
            }
        }

        public virtual unsafe List<IAnimSet> AnimSets
        {
            get
            {
                if ( m_animSets == null )
                {
                    m_animSets = new List<IAnimSet>();
                    // One wrapper per loaded set, in the host's enumeration order; unlike
                    // SkelMeshes, this list is not sorted.
                    foreach ( IntPtr animSet in Module1.GetObjectsOfClass( Module1.UAnimSet_StaticClass() ) )
                    {
                        m_animSets.Add( new NTAnimSet( ( UAnimSet* )animSet ) );
                    }
                }

                return m_animSets;
            }
        }

        /// <summary>
        /// The loaded skeletal meshes, in the order of their names.
        /// </summary>
        public virtual unsafe List<ISkeletalMesh> SkelMeshes
        {
            get
            {
                if ( m_skelMeshes == null )
                {
                    m_skelMeshes = new List<ISkeletalMesh>();
                    foreach ( IntPtr mesh in Module1.GetObjectsOfClass( Module1.USkeletalMesh_StaticClass() ) )
                    {
                        m_skelMeshes.Add( new NTSkeletalMesh( ( USkeletalMesh* )mesh ) );
                    }
                    // Sort without a comparer uses the default comparer, so it depends on the mesh
                    // wrappers being comparable.
                    m_skelMeshes.Sort();
                }

                return m_skelMeshes;
            }
        }

        /// <summary>
        /// The classes a notify can be made of: those derived from the notify class, but for the
        /// conditional notify, which is made with a child type of its own.
        /// </summary>
        public virtual unsafe List<string> NotifyTypes
        {
            get
            {
                if ( m_notifyTypes == null )
                {
                    m_notifyTypes = new List<string>();
                    // Every loaded UClass is scanned, so the cost grows with all classes, not just
                    // notify ones.
                    foreach ( IntPtr notifyClass in Module1.GetObjectsOfClass( Module1.UClass_StaticClass() ) )
                    {
                        if ( Module1.UClass_IsChildOf( ( UClass* )notifyClass, Module1.UAnimNotify_StaticClass() ) != 0 &&
                             ( UClass* )notifyClass != Module1.UAnimNotify_StaticClass() && ( UClass* )notifyClass != Module1.UNTAnimNotify_Conditional_StaticClass() )
                        {
                            // The list keeps class names, not class pointers.
                            m_notifyTypes.Add( Module1.GetObjectName( ( UObject* )notifyClass ) );
                        }
                    }
                }

                return m_notifyTypes;
            }
        }

        /// <summary>
        /// The host's property window, made when it is first opened.
        /// </summary>
        public virtual unsafe bool IsPropertyWindowOpen
        {
            get
            {
                // False both when no frame exists yet and when the frame exists but is hidden.
                return m_propertyWindow != null && Module1.NTPropertyEditorFrame_IsShown( m_propertyWindow ) != 0;
            }
            set
            {
                // Setting false before any frame exists creates nothing; setting true creates the
                // frame once and then shows it.
                if ( m_propertyWindow == null && value )
                {
                    m_propertyWindow = Module1.NTPropertyEditorFrame_Create();
                }
                if ( m_propertyWindow != null )
                {
                    Module1.NTPropertyEditorFrame_Show( m_propertyWindow, value ? 1u : 0u );
                }
            }
        }

        /// <summary>
        /// The property window edits the notifies from now on.
        /// </summary>
        public virtual unsafe void UpdatePropertiesWindow( IEnumerable<IAnimNotify> notifies )
        {
            // Starts empty. Each TArray.Add grows the native array by one pointer-sized slot, and
            // GetArrayElement turns the index it returns into the slot that is written.
            AnimNotifyArray actualNotifies = default( AnimNotifyArray );
            // The foreach casts each item to NTAnimNotify and throws InvalidCastException for any
            // other implementation.
            foreach ( NTAnimNotify notify in notifies )
            {
                *Module1.GetArrayElement( &actualNotifies, TArray.Add( &actualNotifies.Array, 1, sizeof( UAnimNotify* ) ) ) = notify.GetActualNotify();
            }
            // The frame pointer is passed as it is, so the window must have been opened through
            // IsPropertyWindowOpen first.
            Module1.NTPropertyEditorFrame_SetObjects( m_propertyWindow, &actualNotifies );
        }

        /// <summary>
        /// The name of the sound event copied to the host's clipboard; UnknownWwiseEvent when it
        /// holds none.
        /// </summary>
        public virtual string GetWwiseEventFromClipboard()
        {
            string clipboardText = Module1.appClipboardPaste();
            // Null and empty text both give the fallback name; any other text is returned
            // unchanged.
            return String.IsNullOrEmpty( clipboardText ) ? UnknownWwiseEvent : clipboardText;
        }

        public virtual String UnknownWwiseEvent
        {
            get
            {
                return "unknown";
            }
        }

        /// <summary>
        /// The property serializer and the property window survive a refresh; only the cached lists
        /// are dropped.
        /// </summary>
        public virtual void Refresh()
        {
            if ( m_animSets != null )
            {
                foreach ( IAnimSet animSet in m_animSets )
                {
                    NTAnimSet actualAnimSet = ( NTAnimSet )animSet;
                    if ( actualAnimSet != null )
                    {
                        actualAnimSet.Dispose();
                    }
                }
                m_animSets = null;
            }

            m_notifyTypes = null;

            RefreshSkelMeshes();
        }

        public virtual void RefreshSkelMeshes()
        {
            m_skelMeshes = null;
        }

        private unsafe void ReleaseResources()
        {
            Refresh();
            if ( m_propertyWindow != null )
            {
                Module1.NTPropertyEditorFrame_Destroy( m_propertyWindow );
                m_propertyWindow = null;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose( [MarshalAs( UnmanagedType.U1 )] bool disposing )
        {
            // ReleaseResources runs whatever the value of disposing.
            ReleaseResources();
        }

        public void Dispose()
        {
            Dispose( true );
            GC.SuppressFinalize( this );
        }
    }
}
