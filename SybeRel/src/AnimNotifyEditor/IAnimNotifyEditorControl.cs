using System.Collections.Generic;
using JalraRia.NinjaGUI.Transactions;

namespace JalraRia.SybeRel.AnimNotifyEditor
{
    /// <summary>
    /// The editor as its parts and transactions reach it.
    /// </summary>
    public interface IAnimNotifyEditorControl
    {
        IAnimNotifyEditorContext EditorContext { get; }
        TransactionStack TransactionStack { get; }
        BaseAnimPreviewer AnimPreviewer { get; }
        void SelectNotifies(IEnumerable<IAnimNotify> toSelect);
    }
}
