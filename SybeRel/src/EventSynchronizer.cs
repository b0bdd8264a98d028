/*
 * A reentrancy guard: Use marks the instance busy and returns it for a using block, and Dispose
 * clears the flag again.
 */
using System;

namespace JalraRia.SybeRel
{
    public class EventSynchronizer : IDisposable
    {
        public bool InUse { get; private set; }

        public EventSynchronizer Use()
        {
            if (this.InUse)
                throw new Exception("EventSynchronizer already in use");

            this.InUse = true;
            return this;
        }

        public void Dispose()
        {
            this.InUse = false;
        }
    }
}
