// Stand-in of the in-house framework NinjaGUI: commands that run a delegate.
using System;
using System.Windows.Input;

namespace JalraRia.NinjaGUI.Commands
{
    public interface IRequeryableCommand : ICommand
    {
        void RequeryCanExecute();
    }

    public class RelayCommand<T> : IRequeryableCommand
    {
        private readonly Action<T> execute;
        private readonly Func<T, bool> canExecute;
        private EventHandler requeried;

        public RelayCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        /// <summary>
        /// Raised by RequeryCanExecute and whenever WPF's command manager suggests a requery.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
                requeried += value;
                CommandManager.RequerySuggested += value;
            }
            remove
            {
                requeried -= value;
                CommandManager.RequerySuggested -= value;
            }
        }

        public bool CanExecute(object parameter)
        {
            return canExecute == null || canExecute((T)parameter);
        }

        public void Execute(object parameter)
        {
            execute((T)parameter);
        }

        public void RequeryCanExecute()
        {
            requeried?.Invoke(this, EventArgs.Empty);
        }
    }

    public class RelayCommand : RelayCommand<object>
    {
        public RelayCommand(Action execute, Func<bool> canExecute = null)
            : base(parameter => execute(), canExecute == null ? (Func<object, bool>)null : parameter => canExecute())
        {
        }
    }
}
