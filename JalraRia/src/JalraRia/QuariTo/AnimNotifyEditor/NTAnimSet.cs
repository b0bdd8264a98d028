/*
 * Wraps one native animation set. Its name and preview mesh name are read from the native object
 * on every access. Its sequence wrappers are built from the Sequences array on the first read of
 * AnimSequences and then kept. The context disposes this wrapper on Refresh, which disposes those
 * sequence wrappers in turn.
 */
using System;
using System.Collections.Generic;

using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

using JalraRia.SybeRel.AnimNotifyEditor;

namespace JalraRia.QuariTo.AnimNotifyEditor
{
    internal class NTAnimSet : IAnimSet, IDisposable
    {
        unsafe private UAnimSet* m_actualAnimSet;

        /// <summary>
        /// Null until AnimSequences is first read; disposal disposes each element but keeps the
        /// list.
        /// </summary>
        private List<IAnimSequence> m_animSequences;

        unsafe public NTAnimSet( UAnimSet* actualAnimSet )
        {
            m_actualAnimSet = actualAnimSet;
        }

        private void DisposeAnimSequences()
        {
            if ( m_animSequences != null )
            {
                foreach ( IAnimSequence animSequence in m_animSequences )
                {
                    NTAnimSequence actualAnimSequence = ( NTAnimSequence )animSequence;
                    if ( actualAnimSequence != null )
                    {
                        actualAnimSequence.Dispose();
                    }
                }
            }
        }

        public virtual unsafe List<IAnimSequence> AnimSequences
        {
            get 
            {
                if ( m_animSequences == null )
                {
                    m_animSequences = new List<IAnimSequence>();

                    // Reads the native array's count and element pointer directly; the list is a
                    // snapshot and does not follow later native changes.
                    for ( int i = 0; i < m_actualAnimSet->Sequences.m_Num; ++i )
                    {
                        UAnimSequence* actualSeq = ( UAnimSequence* )m_actualAnimSet->Sequences.m_pElement[ i ];
                        m_animSequences.Add( new NTAnimSequence( actualSeq ) );
                    }
                }

                return m_animSequences;
            }
        }

        public virtual unsafe string Name
        {
            get { return Module1.GetObjectName( ( UObject* )m_actualAnimSet ); }
        }

        /// <summary>
        /// The name of the mesh the set's sequences are previewed on; empty if it has none.
        /// </summary>
        public virtual unsafe string MeshName
        {
            get { return Module1.FStringToString( &m_actualAnimSet->PreviewSkelMeshName ); }
        }

        /// <summary>
        /// Loads the set's preview mesh, so that the list of meshes can offer it.
        /// </summary>
        public virtual unsafe void EnsureMeshLoaded()
        {
            // The loaded object is not kept; the mesh joins SkelMeshes only when that cached list
            // is next rebuilt.
            Module1.StaticLoadObject( Module1.USkeletalMesh_StaticClass(), MeshName );
        }

        unsafe public UAnimSet* GetActualAnimSet()
        {
            return m_actualAnimSet;
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose( [MarshalAs( UnmanagedType.U1 )] bool disposing )
        {
            // Only the managed sequence wrappers are released; the native set is not owned.
            DisposeAnimSequences();
        }

        public void Dispose()
        {
            Dispose( true );
            GC.SuppressFinalize( this );
        }
    }
}
