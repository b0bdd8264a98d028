/*
 * Checks that StringEnumeratorHandle gives back the very enumerator it wraps and disposes it only
 * when the handle is disposed, once, and that a handle over null can be disposed without throwing.
 * CountingEnumerator yields nothing and only counts its Dispose calls.
 */
using System.Collections;
using System.Collections.Generic;
using msclr;
using Xunit;

namespace JalraRia.Tests
{
    public class EnumeratorHandleTests
    {
        private class CountingEnumerator : IEnumerator<string>
        {
            public int Disposals;
            public string Current => "a";
            object IEnumerator.Current => Current;
            public bool MoveNext() => false;
            public void Reset() { }
            public void Dispose() => Disposals++;
        }

        [Fact]
        public void HandleGivesItsEnumeratorAndDisposesItWithItself()
        {
            var enumerator = new CountingEnumerator();
            using (var handle = new StringEnumeratorHandle(enumerator))
            {
                Assert.Same(enumerator, handle.Get());
                Assert.Equal(0, enumerator.Disposals);
            }
            Assert.Equal(1, enumerator.Disposals);
            // Disposing a handle that wraps null must not throw.
            new StringEnumeratorHandle(null).Dispose();
        }
    }
}
