using System.Runtime.InteropServices;
using JalraRia.SybeRel.AnimNotifyEditor;

namespace JalraRia.QuariTo
{
    class NTUtils
    {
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
        /// Sets the pending update flag and leaves the changing flag false, cancelling any
        /// StartChangingGameData still in progress.
        /// </summary>
        public static void NotifyGameDataChanged()
        {
            m_bHasPendingExpensiveUpdate = true;
            m_bChangingGameData = true;
            m_bChangingGameData = false;
        }

        private static bool m_bChangingGameData = false;
        private static bool m_bHasPendingExpensiveUpdate = false;
    }
}
