using System;
using System.Windows.Input;

namespace Altevex.Controls.Commands
{
    /// <summary>
    /// Command that runs an action. It can always execute, so it never raises CanExecuteChanged.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action _execute;

        /// <summary>
        /// Initializes a new instance of the <see cref="RelayCommand"/> class.
        /// </summary>
        /// <param name="execute">The action run on every Execute.</param>
        public RelayCommand(Action execute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        /// <summary>
        /// Never raised: the command can always execute.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Runs the action; the parameter is ignored.
        /// </summary>
        public void Execute(object parameter)
        {
            _execute();
        }
    }
}
