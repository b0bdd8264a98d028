// Stand-in of the in-house framework NinjaGUI: undoable transactions and the undo/redo stack that
// runs them, combining a transaction into the one on top while the top accepts it.
using System;
using System.Collections.Generic;

namespace JalraRia.NinjaGUI.Transactions
{
    public interface ITransaction
    {
        string Description { get; }
        void Do();
        void Undo();
        bool IsCombinable(ITransaction otherTransaction);
        void Combine(ITransaction otherTransaction);
    }

    public abstract class Transaction : ITransaction
    {
        public abstract string Description { get; }
        public abstract void Do();
        public abstract void Undo();

        public virtual bool IsCombinable(ITransaction otherTransaction)
        {
            return false;
        }

        public virtual void Combine(ITransaction otherTransaction)
        {
        }
    }

    public interface ITransactionStack
    {
        bool CanUndo { get; }
        bool CanRedo { get; }
        ITransaction PendingUndoTransaction { get; }
        ITransaction PendingRedoTransaction { get; }
        void Do(ITransaction transaction);
        void Undo();
        void Redo();
    }

    public class TransactionStack : ITransactionStack
    {
        private readonly Stack<ITransaction> undoStack = new Stack<ITransaction>();
        private readonly Stack<ITransaction> redoStack = new Stack<ITransaction>();

        /// <summary>
        /// False after StopCombining, Undo, Redo and Reset, so the next Do starts a new undo step.
        /// </summary>
        private bool combining;

        /// <summary>
        /// True while a transaction's Do or Undo runs.
        /// </summary>
        public bool IsInTransaction { get; private set; }

        public bool CanUndo
        {
            get { return undoStack.Count > 0; }
        }

        public bool CanRedo
        {
            get { return redoStack.Count > 0; }
        }

        public ITransaction PendingUndoTransaction
        {
            get { return CanUndo ? undoStack.Peek() : null; }
        }

        public ITransaction PendingRedoTransaction
        {
            get { return CanRedo ? redoStack.Peek() : null; }
        }

        public void Do(ITransaction transaction)
        {
            Run(transaction.Do);
            redoStack.Clear();
            if (combining && CanUndo && undoStack.Peek().IsCombinable(transaction))
            {
                undoStack.Peek().Combine(transaction);
            }
            else
            {
                undoStack.Push(transaction);
            }
            combining = true;
        }

        public void Undo()
        {
            ITransaction transaction = undoStack.Pop();
            Run(transaction.Undo);
            redoStack.Push(transaction);
            combining = false;
        }

        public void Redo()
        {
            ITransaction transaction = redoStack.Pop();
            Run(transaction.Do);
            undoStack.Push(transaction);
            combining = false;
        }

        public void Reset()
        {
            undoStack.Clear();
            redoStack.Clear();
            combining = false;
        }

        public void StopCombining()
        {
            combining = false;
        }

        private void Run(Action action)
        {
            IsInTransaction = true;
            try
            {
                action();
            }
            finally
            {
                IsInTransaction = false;
            }
        }
    }
}
