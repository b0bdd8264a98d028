/*
 * Three wrappers that each hold an IEnumerator of string, float or int and dispose it when the
 * wrapper is disposed; Get hands out the held enumerator itself. A null enumerator is accepted,
 * and disposing then does nothing. The classes declare no finalizer, so an enumerator is released
 * only by an explicit Dispose.
 */
using System;
using System.Collections.Generic;

using System.Runtime.InteropServices;

namespace msclr
{
    internal class StringEnumeratorHandle : IDisposable
    {
        /// <summary>
        /// May be null; valid() guards the release.
        /// </summary>
        private IEnumerator<string> m_handle;

        /// <summary>
        /// Takes ownership: the wrapper disposes this enumerator when it is disposed.
        /// </summary>
        public StringEnumeratorHandle( IEnumerator<string> enumerator )
        {
            m_handle = enumerator;
        }

        public IEnumerator<string> Get()
        {
            return m_handle;
        }

        private void ReleaseHandle()
        {
            if ( valid() )
            {
                m_handle.Dispose();
            }
        }

        [return: MarshalAs( UnmanagedType.U1 )]
        private bool valid()
        {
            return m_handle != null;
        }

        /// <summary>
        /// With disposing false, nothing is released.
        /// </summary>
        protected virtual void Dispose( [MarshalAs( UnmanagedType.U1 )] bool disposing )
        {
            if ( disposing )
            {
                ReleaseHandle();
            }
        }

        public void Dispose()
        {
            Dispose( true );
            GC.SuppressFinalize( this );
        }
    }

    /// <summary>
    /// Same rules as StringEnumeratorHandle, for an IEnumerator of float.
    /// </summary>
    internal class FloatEnumeratorHandle : IDisposable
    {
        private IEnumerator<float> m_handle;

        public FloatEnumeratorHandle( IEnumerator<float> enumerator )
        {
            m_handle = enumerator;
        }

        public IEnumerator<float> Get()
        {
            return m_handle;
        }

        private void ReleaseHandle()
        {
            if ( valid() )
            {
                m_handle.Dispose();
            }
        }

        [return: MarshalAs( UnmanagedType.U1 )]
        private bool valid()
        {
            return m_handle != null;
        }

        protected virtual void Dispose( [MarshalAs( UnmanagedType.U1 )] bool disposing )
        {
            if ( disposing )
            {
                ReleaseHandle();
            }
        }

        public void Dispose()
        {
            Dispose( true );
            GC.SuppressFinalize( this );
        }
    }

    /// <summary>
    /// Same rules again, for an IEnumerator of int.
    /// </summary>
    internal class IntEnumeratorHandle : IDisposable
    {
        private IEnumerator<int> m_handle;

        public IntEnumeratorHandle( IEnumerator<int> enumerator )
        {
            m_handle = enumerator;
        }

        public IEnumerator<int> Get()
        {
            return m_handle;
        }

        private void ReleaseHandle()
        {
            if ( valid() )
            {
                m_handle.Dispose();
            }
        }

        [return: MarshalAs( UnmanagedType.U1 )]
        private bool valid()
        {
            return m_handle != null;
        }

        protected virtual void Dispose( [MarshalAs( UnmanagedType.U1 )] bool disposing )
        {
            if ( disposing )
            {
                ReleaseHandle();
            }
        }

        public void Dispose()
        {
            Dispose( true );
            GC.SuppressFinalize( this );
        }
    }
}
