/*
 * Owns a pointer to a native FBox, reports whether the box's validity flag is set, and deletes the
 * box on either disposal path.
 */
using System;
using System.Runtime.InteropServices;

namespace JalraRia.QuariTo.SoundBankMiner
{
    class LevelRegion : IDisposable
    {
        unsafe void DestroyLevelRegion()
        {
            Module1.delete(m_levelBox);
        }

        unsafe void CleanupLevelRegion()
        {
            Module1.delete(m_levelBox);
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] Boolean memberAlreadyDisposed)
        {
            if (memberAlreadyDisposed) {
                Module1.delete(m_levelBox);
            }
            else {
                // Cleanup unmanaged resources _only_
                CleanupLevelRegion();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        public unsafe Boolean IsValid
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get {
                // True only when the native flag equals 1; any other value, including other
                // nonzero ones, reads as invalid.
                return (m_levelBox->IsValid == 1);
            }
        }

        /// <summary>
        /// The native box that each disposal path deletes.
        /// </summary>
        unsafe FBox* m_levelBox;
    }
}
