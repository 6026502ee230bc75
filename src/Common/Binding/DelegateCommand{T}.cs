/*
 * Adapts a typed action and check to ICommand by casting the command parameter to T. A null
 * parameter makes CanExecute return false and Execute do nothing. A non-null parameter that is not
 * a T throws from the cast.
 */
using System;
using System.Windows.Input;

namespace DDTool.UI.Common.Binding
{
    /// <summary>
    /// コマンドの実行中状態を管理できるコマンド
    /// </summary>
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> action;
        private readonly Func<T, bool> canExecute;

        /// <summary>
        /// コマンド初期化
        /// </summary>
        /// <param name="action">button click</param>
        /// <param name="canExecute">if
        ///  - button click: return true
        ///  - button click (during)exefcute: return false
        /// </param>
        public DelegateCommand(Action<T> action, Func<T, bool> canExecute)
        {
            this.action = action;
            this.canExecute = canExecute;
        }

        /// <summary>コマンド実行</summary>
        public void Execute(object? parameter)
        {
            // The null check keeps the cast from being applied to a missing parameter, so the
            // action only ever receives a real value.
            if (parameter != null)
            {
                action.Invoke((T)parameter);
            }
        }

        /// <summary>コマンド実行可否の状態通知</summary>
        public bool CanExecute(object? parameter)
        {
            return parameter != null && canExecute.Invoke((T)parameter);
        }

        /// <summary>
        /// Only CommandManager.RequerySuggested is used, so this command's state is re-evaluated
        /// only on WPF's global requery passes and has no per-command trigger.
        /// </summary>
        public event EventHandler? CanExecuteChanged
        {
            add
            {
                CommandManager.RequerySuggested += value;
            }
            remove
            {
                CommandManager.RequerySuggested -= value;
            }
        }
    }
}
