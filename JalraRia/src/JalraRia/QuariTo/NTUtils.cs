using System.Runtime.InteropServices;

namespace JalraRia.QuariTo
{
	/// <summary>
	/// Holds process-wide flags that editors read to tell their own game-data edits apart from
	/// changes made elsewhere.
	/// </summary>
	internal class NTUtils
	{
        private static bool m_bChangingGameData = false;
        private static bool m_bHasPendingExpensiveUpdate = false;

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool IsChangingGameData()
        {
            return m_bChangingGameData;
        }

        public static void StartChangingGameData()
        {
            m_bChangingGameData = true;
        }

        public static void StopChangingGameData()
        {
            m_bChangingGameData = false;
        }

        /// <summary>
        /// Sets the pending flag for a later expensive update. The changing flag ends up false when
        /// this returns.
        /// </summary>
        public static void NotifyGameDataChanged()
        {
            m_bHasPendingExpensiveUpdate = true;
            m_bChangingGameData = true;
            m_bChangingGameData = false;
        }

        /// <summary>
        /// The host's change notice for the object goes out while the changing flag is set, so the
        /// editors' own callbacks take it for this edit and ignore it.
        /// </summary>
        public static unsafe void NotifyGameDataChanged(UObject* changedObject)
        {
            StartChangingGameData();
            Module1.CallbackEvent_Send(ECallbackEventType.CALLBACK_ObjectPropertyChanged, changedObject);
            NotifyGameDataChanged();
        }

        /// <summary>
        /// The changes notified since the last call have the host refresh its editors once; with
        /// none, nothing is sent.
        /// </summary>
        public static unsafe void PerformExpensiveUpdate()
        {
            if (m_bHasPendingExpensiveUpdate)
            {
                m_bHasPendingExpensiveUpdate = false;
                Module1.CallbackEvent_Send(ECallbackEventType.CALLBACK_RefreshEditor, null);
            }
        }
	}
}
