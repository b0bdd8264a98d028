/*
 * Tests how native handles own memory. An owned handle frees the object it lets go of, on reset to
 * another pointer or on dispose, but not on a reset to the pointer it already holds. A plain
 * handle frees nothing. Engine.IsAllocated checks after each step whether a native block is still
 * live.
 */
using Xunit;

namespace JalraRia.Tests
{
    public unsafe class NativeHandleTests
    {
        /// <summary>
        /// Dispose(false) is the dispose-pattern path a finalizer takes, so this subclass lets the
        /// test run that path directly instead of waiting on the garbage collector.
        /// </summary>
        private class FinalizedHandle : OwnedNativeHandle
        {
            public void RunFinalizer()
            {
                Dispose(false);
            }
        }

        [Fact]
        public void OwnedHandleFreesWhatItStopsHoldingOnce()
        {
            NativeObject* first = (NativeObject*)Module1.@new(16u);
            NativeObject* second = (NativeObject*)Module1.@new(16u);
            var handle = new OwnedNativeHandle();
            Assert.False(handle.IsValid());
            handle.Reset(first);
            // Resetting to the pointer already held must not free it, so first is still allocated
            // after two resets.
            handle.Reset(first);
            Assert.True(Engine.IsAllocated(first));
            Assert.True(handle.IsValid());

            // Moving to a different pointer frees the old one, which is why first is gone here.
            handle.Reset(second);
            Assert.False(Engine.IsAllocated(first));
            Assert.True(handle.Get() == second);

            handle.Dispose();
            // The second Dispose must leave the already freed second alone and the handle empty.
            handle.Dispose();
            Assert.False(Engine.IsAllocated(second));
            Assert.True(handle.Get() == null);
        }

        [Fact]
        public void PlainHandleNeverFreesAndFinalizedOwnedHandleDoes()
        {
            NativeObject* held = (NativeObject*)Module1.@new(16u);
            var plain = new NativeHandle();
            plain.Reset(held);
            // A plain handle dropping its pointer leaves the block allocated, so the owned handle
            // below can still take and free it.
            plain.Reset(null);
            Assert.True(Engine.IsAllocated(held));

            var owned = new FinalizedHandle();
            owned.Reset(held);
            owned.RunFinalizer();
            Assert.False(Engine.IsAllocated(held));
            Assert.True(owned.Get() == null);
        }
    }
}
