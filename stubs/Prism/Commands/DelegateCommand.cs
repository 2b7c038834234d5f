// Stand-in for Prism 8's Prism.Commands.DelegateCommand (package not served here): only the members the WPF program calls.
using System;
using System.Threading;
using System.Windows.Input;

namespace Prism.Commands
{
    /// <summary>
    /// A command that calls delegates. CanExecuteChanged is raised only by
    /// <see cref="RaiseCanExecuteChanged"/>, on the synchronization context the command was made on.
    /// </summary>
    public abstract class DelegateCommandBase : ICommand
    {
        private readonly SynchronizationContext _synchronizationContext = SynchronizationContext.Current;

        public event EventHandler CanExecuteChanged;

        /// <summary>Tells the bound controls to query CanExecute again.</summary>
        public void RaiseCanExecuteChanged()
        {
            var handler = CanExecuteChanged;
            if (handler == null)
                return;

            if (_synchronizationContext != null && _synchronizationContext != SynchronizationContext.Current)
                _synchronizationContext.Post(_ => handler(this, EventArgs.Empty), null);
            else
                handler(this, EventArgs.Empty);
        }

        protected abstract void Execute(object parameter);

        protected abstract bool CanExecute(object parameter);

        void ICommand.Execute(object parameter) => Execute(parameter);

        bool ICommand.CanExecute(object parameter) => CanExecute(parameter);
    }

    /// <summary>A command without parameter.</summary>
    public class DelegateCommand : DelegateCommandBase
    {
        private readonly Action _executeMethod;
        private readonly Func<bool> _canExecuteMethod;

        public DelegateCommand(Action executeMethod) : this(executeMethod, () => true)
        {
        }

        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
        {
            _executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
            _canExecuteMethod = canExecuteMethod ?? throw new ArgumentNullException(nameof(canExecuteMethod));
        }

        public void Execute() => _executeMethod();

        public bool CanExecute() => _canExecuteMethod();

        protected override void Execute(object parameter) => Execute();

        protected override bool CanExecute(object parameter) => CanExecute();
    }

    /// <summary>A command with a parameter of type <typeparamref name="T"/>.</summary>
    public class DelegateCommand<T> : DelegateCommandBase
    {
        private readonly Action<T> _executeMethod;
        private readonly Func<T, bool> _canExecuteMethod;

        public DelegateCommand(Action<T> executeMethod) : this(executeMethod, _ => true)
        {
        }

        /// <summary>
        /// Unlike Prism 8, which throws InvalidCastException here when T is a value type that is
        /// not Nullable, this stub accepts any T, and a null parameter then reaches the delegates
        /// as default(T) through Convert.
        /// </summary>
        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
        {
            _executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
            _canExecuteMethod = canExecuteMethod ?? throw new ArgumentNullException(nameof(canExecuteMethod));
        }

        public void Execute(T parameter) => _executeMethod(parameter);

        public bool CanExecute(T parameter) => _canExecuteMethod(parameter);

        protected override void Execute(object parameter) => Execute(Convert(parameter));

        protected override bool CanExecute(object parameter) => CanExecute(Convert(parameter));

        private static T Convert(object parameter) => parameter == null ? default : (T)parameter;
    }
}
