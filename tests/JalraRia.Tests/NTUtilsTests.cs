/*
 * Checks NTUtils' change tracking against Engine's callbacks. A change sent through
 * NotifyGameDataChanged is flagged as an editor change while its callback runs, and
 * PerformExpensiveUpdate sends one refresh for all pending changes. Each test registers its
 * handler inside try and unregisters it in finally, so later tests do not receive it.
 */
using System.Collections.Generic;
using JalraRia.QuariTo;
using Xunit;

namespace JalraRia.Tests
{
    public unsafe class NTUtilsTests
    {
        [Fact]
        public void EditorsIgnoreTheirOwnChangeNoticeButNotOthers()
        {
            UObject* sequence = Engine.CreateObject(Engine.ObjectClass, "Sequence");
            bool pendingExternalUpdate = false;
            var seen = new List<bool>();
            // As the editors' data-changed callbacks do: a change they did not make is deferred.
            CallbackEventHandler onDataChanged = (eventType, inObject) =>
            {
                Assert.True(inObject == sequence);
                // Records the flag seen inside the callback. The expected list shows true for
                // NTUtils' own notice and false for the one the engine sends.
                seen.Add(NTUtils.IsChangingGameData());
                if (!NTUtils.IsChangingGameData())
                {
                    pendingExternalUpdate = true;
                }
            };
            Engine.RegisterCallback(ECallbackEventType.CALLBACK_ObjectPropertyChanged, onDataChanged);
            try
            {
                NTUtils.NotifyGameDataChanged(sequence);
                Assert.False(pendingExternalUpdate);
                // The flag is cleared again once the notice returns.
                Assert.False(NTUtils.IsChangingGameData());

                Engine.SendCallback(ECallbackEventType.CALLBACK_ObjectPropertyChanged, sequence);
                Assert.True(pendingExternalUpdate);
                Assert.Equal(new[] { true, false }, seen);
            }
            finally
            {
                Engine.UnregisterCallback(onDataChanged);
            }
        }

        [Fact]
        public void ExpensiveUpdateRunsOnceAfterChangesAndNotWithout()
        {
            int refreshes = 0;
            CallbackEventHandler onRefresh = (eventType, inObject) => refreshes++;
            Engine.RegisterCallback(ECallbackEventType.CALLBACK_RefreshEditor, onRefresh);
            try
            {
                NTUtils.NotifyGameDataChanged(Engine.CreateObject(Engine.ObjectClass, "Notify"));
                // This call takes no object, yet it still counts as a change.
                NTUtils.NotifyGameDataChanged();
                NTUtils.PerformExpensiveUpdate();
                // The second update finds nothing pending and sends no refresh, so the count stays
                // at one.
                NTUtils.PerformExpensiveUpdate();
                Assert.Equal(1, refreshes);
            }
            finally
            {
                Engine.UnregisterCallback(onRefresh);
            }
        }
    }
}
