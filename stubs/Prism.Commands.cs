// Stand-in for Prism 5's Microsoft.Practices.Prism.Commands (not served here): only the members the
// module calls, written from its callers.
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace Microsoft.Practices.Prism.Commands
{
    /// <summary>
    /// An ICommand over delegates. CanExecuteChanged handlers are held weakly; the callers keep
    /// their handlers in fields.
    /// </summary>
    public abstract class DelegateCommandBase : ICommand
    {
        private readonly List<WeakReference<EventHandler>> handlers = new List<WeakReference<EventHandler>>();

        public event EventHandler CanExecuteChanged
        {
            add { handlers.Add(new WeakReference<EventHandler>(value)); }
            remove { handlers.RemoveAll(h => !h.TryGetTarget(out var handler) || handler == value); }
        }

        public void RaiseCanExecuteChanged()
        {
            handlers.RemoveAll(h => !h.TryGetTarget(out _));
            foreach (var reference in handlers.ToArray())
            {
                if (reference.TryGetTarget(out var handler))
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }

        protected abstract bool CanExecute(object parameter);

        protected abstract void Execute(object parameter);

        bool ICommand.CanExecute(object parameter) => CanExecute(parameter);

        void ICommand.Execute(object parameter) => Execute(parameter);
    }

    public class DelegateCommand : DelegateCommandBase
    {
        private readonly Action executeMethod;
        private readonly Func<bool> canExecuteMethod;

        /// <summary>
        /// Null delegates are stored here and fail only when the command is used, unlike Prism,
        /// which throws ArgumentNullException in the constructor.
        /// </summary>
        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
        {
            this.executeMethod = executeMethod;
            this.canExecuteMethod = canExecuteMethod;
        }

        protected override bool CanExecute(object parameter) => canExecuteMethod();

        protected override void Execute(object parameter) => executeMethod();
    }

    public class DelegateCommand<T> : DelegateCommandBase
    {
        private readonly Action<T> executeMethod;
        private readonly Func<T, bool> canExecuteMethod;

        /// <summary>
        /// Prism also throws here for a non-nullable value type T; this stub accepts any T.
        /// </summary>
        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
        {
            this.executeMethod = executeMethod;
            this.canExecuteMethod = canExecuteMethod;
        }

        protected override bool CanExecute(object parameter) => canExecuteMethod((T)parameter);

        protected override void Execute(object parameter) => executeMethod((T)parameter);
    }
}
