/*
 * Base for dialog view models. Property changes go through NotificationObject, and CancelCommand,
 * built in the constructor, runs the virtual OnMessageBoxCancel. That method is empty here, so
 * cancel does nothing unless a derived class overrides it.
 */
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;

namespace Client.Infrastructure
{
    /// <summary>
    /// 对话框视图模型的基类
    /// </summary>
    public class DialogViewModelBase : NotificationObject
    {
        public DialogViewModelBase()
        {
            CancelCommand = new DelegateCommand(OnMessageBoxCancel);
        }

        /// <summary>
        /// 显示视图的对话框
        /// </summary>
        public BaseMetroDialog HostDialog { get; set; }

        /// <summary>
        /// 取消命令
        /// </summary>
        public DelegateCommand CancelCommand { get; private set; }

        /// <summary>
        /// 取消时
        /// </summary>
        public virtual void OnMessageBoxCancel()
        {
        }
    }
}
