/*
 * Adapts a parameterless action and a parameterless check to WPF's ICommand, ignoring the command
 * parameter in both Execute and CanExecute. Each handler added to CanExecuteChanged is registered
 * twice: with CommandManager.RequerySuggested, so WPF's global requery passes reach it, and with a
 * private delegate, so InvalidateCommand can re-evaluate this one command on demand.
 */
using System;
using System.Windows.Input;

namespace DDTool.UI.Common.Binding
{
    /// <summary>
    /// コマンドの実行中状態を管理できるコマンド
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action action;
        private readonly Func<bool> canExecute;

        /// <summary>
        /// ICommandManager.RequerySuggested イベントで通知されるコマンドの実行状態が変化する前に外部クラスから発火するイベント
        /// </summary>
        private EventHandler? CanExecuteChangedInternal;

        /// <summary>
        /// コマンド初期化
        /// </summary>
        /// <param name="action">button click</param>
        /// <param name="canExecute">if
        ///  - button click: return true
        ///  - button click (during)exefcute: return false
        /// </param>
        public DelegateCommand(Action action, Func<bool> canExecute)
        {
            this.action = action;
            this.canExecute = canExecute;
        }

        /// <summary>
        /// Raises CanExecuteChanged at once for this command's subscribers, without waiting for a
        /// CommandManager requery.
        /// </summary>
        public void InvalidateCommand()
        {
            OnCanExecuteChanged();
        }

        // ICanExecuteを強制的に更新する
        private void OnCanExecuteChanged()
        {
            CanExecuteChangedInternal?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>コマンド実行</summary>
        public void Execute(object parameter)
        {
            action.Invoke();
        }

        /// <summary>コマンド実行可否の状態通知</summary>
        public bool CanExecute(object parameter)
        {
            return canExecute.Invoke();
        }

        /// <summary>
        /// Add and remove touch both targets together, so a handler removed here stops hearing both
        /// the global requery and InvalidateCommand.
        /// </summary>
        public event EventHandler? CanExecuteChanged
        {
            add
            {
                CommandManager.RequerySuggested += value;
                CanExecuteChangedInternal += value;
            }
            remove
            {
                CommandManager.RequerySuggested -= value;
                CanExecuteChangedInternal -= value;
            }
        }
    }
}
