using System;
using System.Collections.Generic;

namespace JalraRia.QuariTo.AnimNotifyEditor
{
    /// <summary>
    /// Keeps the live editor instances. Each one is looked up by the id that equals its GetHashCode
    /// value.
    /// </summary>
    internal class NTAnimNotifyEditorFactory
    {
        private static List<NTAnimNotifyEditor> m_instances;

        /// <summary>
        /// Opens a new editor, listed before its host window opens so that the window's callbacks
        /// find it, with the set, sequence and notify selected.
        /// </summary>
        public static unsafe NTAnimNotifyEditor CreateInstance( UAnimSet* animSet, UAnimSequence* animSequence, UAnimNotify* notify )
        {
            NTAnimNotifyEditor newEditor = new NTAnimNotifyEditor();
            Instances.Add( newEditor );
            newEditor.CreateEditor();
            newEditor.SetInitialSelection( animSet, animSequence, notify );
            return newEditor;
        }

        /// <summary>
        /// Removes the editor from the list before it is disposed, and does so after the
        /// deactivation hook has run. An id that matches no instance is ignored.
        /// </summary>
        public static void DestroyInstance( int id )
        {
            NTAnimNotifyEditor instance = FindInstance( id );
            if ( instance != null )
            {
                instance.OnHostWindowDeactivated();
                Instances.Remove( instance );
                instance.Dispose();
            }
        }

        /// <summary>
        /// Returns the first instance whose hash code equals the id. Returns null when none
        /// matches.
        /// </summary>
        public static NTAnimNotifyEditor FindInstance( int id )
        {
            foreach ( NTAnimNotifyEditor instance in Instances )
            {
                if ( instance.GetHashCode() == id )
                {
                    return instance;
                }
            }
            return null;
        }

        /// <summary>
        /// The editor whose preview viewport hands back userData, which holds the editor's id.
        /// </summary>
        public static unsafe NTAnimNotifyEditor FindInstance( void* userData )
        {
            return FindInstance( ( int )( IntPtr )userData );
        }

        /// <summary>
        /// The list is created lazily on first access, so callers never see a null list.
        /// </summary>
        private static List<NTAnimNotifyEditor> Instances
        {
            get
            {
                if ( m_instances == null )
                {
                    m_instances = new List<NTAnimNotifyEditor>();
                }
                return m_instances;
            }
        }
    }
}
