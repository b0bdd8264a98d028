using System;
using System.Collections.Generic;

namespace JalraRia.QuariTo.AnimNotifyEditor
{
    /// <summary>
    /// A singleton object that allows us to store a list of live AnimNotify editors.
    /// </summary>
    class NTAnimNotifyEditorFactory
    {
        /// <summary>
        /// Unknown ids are ignored. A found editor is deactivated first, then taken off the list,
        /// and disposed last, so it is no longer findable once disposal runs.
        /// </summary>
        public static void DestroyInstance(int id)
        {
            NTAnimNotifyEditor animNotifyEditor = FindInstance(id);
            if (animNotifyEditor != null)
            {
                animNotifyEditor.OnHostWindowDeactivated();

                // Remove from instance list
                Instances.Remove(animNotifyEditor);

                // Release resources held by this AnimNotifyEditor instance.
                ((IDisposable)animNotifyEditor).Dispose();
            }            
        }

        /// <summary>
        /// Locate an existing NTAnimNotifyEditor object using its ID
        /// </summary>
        /// <param name="id">ID of the AnimNotifyEditor object to locate</param>
        /// <returns>Reference to found AnimNotifyEditor object, otherwise null</returns>
        public static NTAnimNotifyEditor FindInstance(int id)
        {
            // Ids are matched against GetHashCode, so the id given to callers must come from that
            // same value, and two editors with equal hash codes resolve to the first in the list.
            foreach (NTAnimNotifyEditor instance in Instances)
            {
                if (instance.GetHashCode() == id)
                {
                    return instance;
                }
            }
            return null;
        }

        private static List<NTAnimNotifyEditor> Instances
        {
            get
            {
                // The list is created lazily on first use; no locking is done, so access is
                // expected from a single thread.
                if (m_instances == null)
                {
                    m_instances = new List<NTAnimNotifyEditor>();
                }
                return m_instances;
            }
        }

        private static List<NTAnimNotifyEditor> m_instances = null;
    }
}
