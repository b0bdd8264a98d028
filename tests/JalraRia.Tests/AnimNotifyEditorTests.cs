using System.Linq;
using JalraRia.NinjaGUI.Transactions;
using JalraRia.SybeRel.AnimNotifyEditor;
using JalraRia.SybeRel.AnimNotifyEditor.Transactions;
using Xunit;

namespace JalraRia.Tests
{
    /// <summary>
    /// The anim notify editor's undo of a drag, over a test double of the notifies (their host
    /// implementation is not in the build yet).
    /// </summary>
    public class AnimNotifyEditorTests
    {
        [Fact]
        public void MovesOfOneDragCombineIntoOneUndoStep()
        {
            var notifies = new[] { new Notify { Time = 1.0f }, new Notify { Time = 2.0f } };
            var stack = new TransactionStack();

            stack.Do(new MoveNotifiesTransaction(notifies, new[] { 1.0f, 2.0f }, new[] { 1.5f, 2.5f }));
            stack.Do(new MoveNotifiesTransaction(notifies, new[] { 1.5f, 2.5f }, new[] { 1.75f, 2.75f }));
            stack.Undo();

            Assert.Equal(new[] { 1.0f, 2.0f }, notifies.Select(x => x.Time));
            Assert.False(stack.CanUndo);
            stack.Redo();
            Assert.Equal(new[] { 1.75f, 2.75f }, notifies.Select(x => x.Time));
        }

        private class Notify : IAnimNotify
        {
            public string Name { get; set; }
            public float Time { get; set; }
            public float Duration { get; set; }
            public string Comment { get; set; }
            public int LayerId { get; set; }
            public string ActualTypeName { get; set; }
            public ObjectPropertyDictionary ObjectProperties { get; set; }
            public bool IsTransient { get; set; }
        }
    }
}
