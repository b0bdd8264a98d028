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
	}
}
