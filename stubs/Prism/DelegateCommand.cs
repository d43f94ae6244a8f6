// Stand-in for Prism's DelegateCommand and DelegateCommand<T> (Prism.Core is not served by the
// package registry): commands that run a delegate, with ObservesCanExecute.
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Input;

namespace Prism.Commands
{
    public abstract class DelegateCommandBase : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public void RaiseCanExecuteChanged()
        {
            // This stub raises the event inline on the caller's thread, whereas Prism posts it to
            // the synchronization context captured at construction when it is raised from another
            // thread.
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        bool ICommand.CanExecute(object parameter) => CanExecuteParameter(parameter);

        void ICommand.Execute(object parameter) => ExecuteParameter(parameter);

        protected abstract bool CanExecuteParameter(object parameter);

        protected abstract void ExecuteParameter(object parameter);
    }

    public class DelegateCommand : DelegateCommandBase
    {
        private readonly Action _executeMethod;

        public DelegateCommand(Action executeMethod)
        {
            _executeMethod = executeMethod;
        }

        public void Execute() => _executeMethod();

        public bool CanExecute() => true;

        protected override bool CanExecuteParameter(object parameter) => CanExecute();

        protected override void ExecuteParameter(object parameter) => Execute();
    }

    public class DelegateCommand<T> : DelegateCommandBase
    {
        private readonly Action<T> _executeMethod;
        private Func<bool> _canExecuteMethod = () => true;

        public DelegateCommand(Action<T> executeMethod)
        {
            _executeMethod = executeMethod;
        }

        public void Execute(T parameter) => _executeMethod(parameter);

        public bool CanExecute(T parameter) => _canExecuteMethod();

        /// <summary>
        /// Uses the expression as CanExecute, and raises CanExecuteChanged whenever the object that
        /// holds the observed property raises PropertyChanged for it.
        /// </summary>
        public DelegateCommand<T> ObservesCanExecute(Expression<Func<bool>> canExecuteExpression)
        {
            _canExecuteMethod = canExecuteExpression.Compile();

            // This stub watches only a single member on an INotifyPropertyChanged owner, while
            // Prism's ObservesCanExecute also follows nested property chains.
            if (canExecuteExpression.Body is MemberExpression member && member.Expression != null
                && Expression.Lambda<Func<object>>(Expression.Convert(member.Expression, typeof(object))).Compile()() is INotifyPropertyChanged owner)
            {
                owner.PropertyChanged += (_, e) =>
                {
                    if (e.PropertyName == member.Member.Name)
                        RaiseCanExecuteChanged();
                };
            }

            return this;
        }

        protected override bool CanExecuteParameter(object parameter) => CanExecute((T)parameter);

        protected override void ExecuteParameter(object parameter) => Execute((T)parameter);
    }
}
