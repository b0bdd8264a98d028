/*
 * Reads and writes the notify editor's copy text on the system clipboard under its own data format
 * name. It catches the COMException the clipboard calls can throw and shows a warning dialog
 * instead.
 */
using System.Windows;

namespace JalraRia.SybeRel.AnimNotifyEditor
{
    public static class ClipboardHelper
    {
        /// <summary>
        /// Custom format name; only data stored under this name is read back, so ordinary text
        /// copied by other programs is not picked up.
        /// </summary>
        private const string AnimNotifyDataType = "NTAnimNotifyEditor";

        public static void SafeSetClipboardData( string data )
        {
            try
            {
                Clipboard.SetData( AnimNotifyDataType, data );
            }
            catch( System.Runtime.InteropServices.COMException )
            {
                ShowCopyPasteError();
            }
        }
        public static string SafeGetClipboardData()
        {
            try
            {
                // Returns null when nothing is stored under the format, when the stored object is
                // not a string, or after showing the error dialog.
                return Clipboard.GetData( AnimNotifyDataType ) as string;
            }
            catch( System.Runtime.InteropServices.COMException )
            {
                ShowCopyPasteError();
                return null;
            }
        }

        private static void ShowCopyPasteError()
        {
            MessageBox.Show(
                "Cannot copy/paste. Another application has control of the clipboard.",
                "Clipboard Unavailable",
                MessageBoxButton.OK,
                MessageBoxImage.Exclamation );
        }
    }
}
