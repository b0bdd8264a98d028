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
        private IPropertySerializer m_propertySerializer;
        private unsafe NTPropertyEditorFrame* m_propertyWindow;

        /// <summary>
        /// Created lazily on first use, and the same instance is reused afterwards.
        /// </summary>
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

        public virtual String UnknownWwiseEvent
        {
            get
            {
                return "unknown";
            }
        }

        /// <summary>
        /// Disposes the cached anim set wrappers and clears the caches so that the next access
        /// rebuilds them from native data. Any entry that is not an NTAnimSet throws at the cast.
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

            // The skeletal mesh cache is cleared as well, so a refresh never leaves stale mesh
            // wrappers behind.
            RefreshSkelMeshes();
        }

        public virtual void RefreshSkelMeshes()
        {
            m_skelMeshes = null;
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose( [MarshalAs( UnmanagedType.U1 )] bool e )
        {
            ReleaseResources();
        }

        public void Dispose()
        {
            Dispose( true );
            GC.SuppressFinalize( this );
        }
    }
}
