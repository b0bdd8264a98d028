/*
 * Wraps a native skeletal mesh pointer without owning or freeing it. The name is fetched from the
 * native object on each read, and CompareTo lets the editor context sort its mesh list by that
 * name.
 */
using System;

using JalraRia.SybeRel.AnimNotifyEditor;

namespace JalraRia.QuariTo.AnimNotifyEditor
{
    internal partial class NTSkeletalMesh : ISkeletalMesh
    {
        unsafe private USkeletalMesh* m_actualMesh;

        unsafe public NTSkeletalMesh( USkeletalMesh* actualMesh )
        {
            m_actualMesh = actualMesh;
        }

        public virtual unsafe string Name
        {
            get { return Module1.GetObjectName( ( UObject* )m_actualMesh ); }
        }

        /// <summary>
        /// Orders meshes by name. Throws if obj is not an ISkeletalMesh.
        /// </summary>
        public virtual int CompareTo( object obj )
        {
            // String.CompareTo uses the current culture, so the sort order can differ between
            // cultures.
            return Name.CompareTo( ( ( ISkeletalMesh )obj ).Name );
        }

        unsafe public USkeletalMesh* GetActualMesh()
        {
            return m_actualMesh;
        }
    }
}
