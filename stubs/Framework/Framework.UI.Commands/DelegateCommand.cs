// Stand-in for the framework's delegate command (outside code).
using System;
using System.Windows.Input;

namespace Framework.UI.Commands
{
    public class DelegateCommand : ICommand
    {
        private readonly Action _execute;

        public DelegateCommand(Action execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) { return true; }

        public void Execute(object parameter) { _execute(); }
    }
}
