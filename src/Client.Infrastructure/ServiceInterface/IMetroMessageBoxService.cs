/*
 * Dialog operations on a MahApps Metro window, each returning a Task: text input, delete
 * confirmation, hints, progress, messages and uploads. The example host sets the parent window
 * first. It then shows the upload, attachment and rename dialogs, and reads a null rename result
 * as cancelled.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using MahApps.Metro.Controls.Dialogs;
using Model.WebApi;

namespace Client.Infrastructure.ServiceInterface
{
    /// <summary>
    /// 消息提示框服务
    /// </summary>
    public interface IMetroMessageBoxService
    {
        void SetParentWindow(Window window);
        Task<string> ShowRenameInputMessageBoxAsync(string message, string initcontent);
        Task<string> ShowNewItemInputMessageBoxAsync(string message, string initcontent);
        Task<MessageDialogResult> DeleteConfrimationMessageBoxAsync(string message);
        Task ShowHint(string hint);
        Task ShowUploadFileMessageBox(List<TypeSizeMapping> requirement, string requirementtext, Action<JsonFilePostModel> fileUploadedCallBack);
        /// <summary>
        /// The example passes null for parent.
        /// </summary>
        Task ShowUploadAttachmentMessageBox(List<TypeSizeMapping> requirement, string requirementtext, Action<FileModel> attachmentUploadCallBack, BaseMetroDialog parent);
        Task ShowProgressDialog(string message);
        Task HideProgressDialog();
        Task ShowTextMessage(string message);
        Task ShowUploadMultipleAttachmentMessageBox();
    }
}
