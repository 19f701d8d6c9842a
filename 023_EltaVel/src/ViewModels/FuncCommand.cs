/*
 * Wraps one settable Action as a WPF ICommand: CanExecute returns true, CanExecuteChanged is never
 * raised, and Execute runs the action given to SetFunc, or does nothing if none is set.
 */
using System;
using System.Windows.Input;

namespace EltaVel.ViewModels
{
    public class FuncCommand : ICommand
    {//业务的Command类
        Action currentAction;

        public event EventHandler CanExecuteChanged;

        public void SetFunc(Action action)//设置func的方法
        {
            currentAction = action;
        }
        public bool CanExecute(object parameter)//检查能否执行 在这里都是true
        {
            return true;
        }

        public void Execute(object parameter)
        {
            if (currentAction != null)
            {
                currentAction();
            }
        }
    }
}
