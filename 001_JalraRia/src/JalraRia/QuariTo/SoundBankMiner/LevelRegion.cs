using System;

namespace JalraRia.QuariTo.SoundBankMiner
{
    class LevelRegion : IDisposable
    {
        unsafe FBox* m_levelBox;

        unsafe void _destroy()
        {
            NativeMethods.delete(m_levelBox);
        }
        unsafe void _finalise()
        {
            NativeMethods.delete(m_levelBox);
        }

        /// <summary>
        /// Reads through the native pointer, so use it only before Dispose frees the box.
        /// </summary>
        public unsafe bool IsValid { get { return m_levelBox->IsValid == 1; } }
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual unsafe void Dispose(bool e)
        {
            if (e)
            {
                NativeMethods.delete(m_levelBox);
            }
            else
            {
                _finalise();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // The native box is already freed above, so finalization is skipped.
            GC.SuppressFinalize(this);
        }
    }
}
