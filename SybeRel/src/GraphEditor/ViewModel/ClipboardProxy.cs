/*
 * Holds copied graph data as an in-memory byte list. Both Data accessors copy the list, so a
 * caller's later changes never reach the stored bytes.
 */
namespace JalraRia.SybeRel.GraphEditor.ViewModel
{
    using System.Collections.Generic;
    using System.Windows;

    public class ClipboardProxy : IClipboardProxy
    {
        private const string GraphEditorDataType = "NTGraphEditor";

        private List<byte> PretendClipboard;

        public bool HasData
        {
            get
            {
                return PretendClipboard != null && PretendClipboard.Count > 0;
            }
        }

        public List<byte> Data
        {
            get
            {
                return new List<byte>(PretendClipboard);
            }
            set
            {
                PretendClipboard = new List<byte>(value);
            }
        }
    }
}
