/*
 * EventSynchronizer allows one Use at a time: a second Use while the first is open throws, and
 * disposing the first frees it for another Use.
 */
using System;
using JalraRia.SybeRel;
using Xunit;

namespace JalraRia.Tests
{
    public class EventSynchronizerTests
    {
        [Fact]
        public void UseInsideUseThrowsAndDisposeFreesIt()
        {
            var sync = new EventSynchronizer();
            using (sync.Use())
            {
                Assert.True(sync.InUse);
                Assert.Throws<Exception>(() => sync.Use());
            }
            Assert.False(sync.InUse);
            using (sync.Use()) { }
        }
    }
}
