/*
 * Wraps an action and an optional predicate as a WPF ICommand: Execute passes the parameter to the
 * action, and CanExecute is true when no predicate was given. CanExecuteChanged forwards
 * subscriptions to CommandManager.RequerySuggested, so WPF re-queries enablement on its own
 * events.
 */
using System;
using System.Windows.Input;

namespace Ticket
{
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Predicate<object> _canExecute;

        public RelayCommand(Action<object> execute, Predicate<object> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }
        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }
    }
}
