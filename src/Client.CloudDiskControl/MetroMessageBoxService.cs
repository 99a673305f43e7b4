/*
 * Implements the client's dialog service on top of MahApps.Metro. Input, delete confirmation,
 * hint, text and progress dialogs are shown over the MetroWindow stored by SetParentWindow, so
 * that call must come first. The controller returned when a progress dialog opens is kept in a
 * field, and both hide methods close it, so hiding must follow showing. File upload opens a
 * separate MainWindow configured through static members. Attachment upload wraps a view and view
 * model from the service locator in a SimpleDialog, and multiple-attachment upload reuses one
 * static BarListForm window.
 */
using Microsoft.Practices.Prism.ViewModel;
using CommonServiceLocator;
using MahApps.Metro.Controls.Dialogs;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Controls;
using MahApps.Metro.Controls;
using Client.Infrastructure.ServiceInterface;
using System.Windows;
using System.Windows.Forms;
using Client.CloudDiskControl;
using Model.WebApi;
using Client.Infrastructure;
using Client.CloudDiskControl.ProgressBarList;
using Model;
using Calvinia.Contracts.DataProvider;
using Calvinia.Contracts.Class;

namespace Client.CloudDiskControl
{
    /// <summary>
    /// 注入到服务的消息提示框
    /// </summary>
    public class MetroMessageBoxService : NotificationObject, IMetroMessageBoxService
    {
        /// <summary>
        /// Set only by SetParentWindow and null until then.
        /// </summary>
        private MetroWindow _currentWindow;
        /// <summary>
        /// Holds the controller of the latest progress dialog; a second ShowProgressDialog replaces
        /// it, so only the latest one can be closed here.
        /// </summary>
        private ProgressDialogController _controller;
        
        /// <summary>
        /// Static, so one upload progress window is shared by every instance of this service.
        /// </summary>
        public static BarListForm upLoadFilsFrom;
        #region
        public void SetParentWindow(Window window)
        {
            _currentWindow = window as MetroWindow;
            // The as cast yields null for any window that is not a MetroWindow, so such a window
            // is rejected here rather than in a later dialog call.
            if (_currentWindow == null)
                throw new Exception("The application's main window is not a MetroWindow");
        }

        public Task<string> ShowRenameInputMessageBoxAsync(string message,string initcontent)
        {
            MetroDialogSettings settings = new MetroDialogSettings();
            settings.DefaultText = initcontent;
            settings.AffirmativeButtonText = "确定";
            settings.NegativeButtonText = "取消";           
            return _currentWindow.ShowInputAsync("重命名", message, settings);
        }

        /// <summary>
        /// Same as the rename dialog except for the title.
        /// </summary>
        public Task<string> ShowNewItemInputMessageBoxAsync(string message, string initcontent)
        {
            MetroDialogSettings settings = new MetroDialogSettings();
            settings.DefaultText = initcontent;
            settings.AffirmativeButtonText = "确定";
            settings.NegativeButtonText = "取消";
            return _currentWindow.ShowInputAsync("新项目", message, settings);
        }

        public Task<MessageDialogResult> DeleteConfrimationMessageBoxAsync(string message)
        {
            MetroDialogSettings settings = new MetroDialogSettings();
            settings.AffirmativeButtonText = "确定";
            settings.NegativeButtonText = "取消";
            // The returned result tells which button was pressed; callers compare it with
            // MessageDialogResult.Affirmative.
            return _currentWindow.ShowMessageAsync("删除", message, MessageDialogStyle.AffirmativeAndNegative,settings);
        }

        public Task ShowHint(string hint)
        {
            MetroDialogSettings settings = new MetroDialogSettings();
            settings.AffirmativeButtonText = "确定";
            return _currentWindow.ShowMessageAsync("提示", hint, MessageDialogStyle.Affirmative, settings);
        }

        #endregion
        /// <summary>
        /// 上传文件对话框
        /// </summary>
        /// <param name="requirement"></param>
        /// <param name="requirementtext"></param>
        /// <param name="fileUploadedCallBack"></param>
        /// <returns></returns>
        public async Task ShowUploadFileMessageBox(List<TypeSizeMapping> requirement,string requirementtext,Action<JsonFilePostModel> fileUploadedCallBack)
        {
            // Only the view model is read below, where it supplies the logged-in user name.
            ClientFileUploadMessageBox clientfile = ServiceLocator.Current.GetInstance<ClientFileUploadMessageBox>();
            ClientFileUploadMessageBoxViewModel viewmodel = ServiceLocator.Current.GetInstance<ClientFileUploadMessageBoxViewModel>();
            // SupportedFileTypeAndSize is static, so this list also applies to the attachment
            // dialog that uses the same view model type.
            ClientFileUploadMessageBoxViewModel.SupportedFileTypeAndSize = requirement;
            // MainWindow takes its callback and user name through static members, so they are set
            // before the window is created.
            MainWindow.FileUploadCallBack = fileUploadedCallBack;
            MainWindow.LoginUserName = viewmodel._loginBusinessService.CurrentUser.UserName;
            MainWindow mw = new MainWindow();
            // Show does not block and nothing is awaited, so the task completes as soon as the
            // window opens, not when the upload finishes.
            mw.Show();
        }
        /// <summary>
        /// 附件上传弹窗
        /// </summary>
        /// <param name="requirement"></param>
        /// <param name="requirementtext"></param>
        /// <param name="attachmentUploadCallBack"></param>
        /// <param name="parent"></param>
        /// <returns></returns>
        public async Task ShowUploadAttachmentMessageBox(List<TypeSizeMapping> requirement, string requirementtext, Action<FileModel> attachmentUploadCallBack,BaseMetroDialog parent)
        {
            ClientFileUploadMessageBox clientfile = ServiceLocator.Current.GetInstance<ClientFileUploadMessageBox>();
            ClientFileUploadMessageBoxViewModel viewmodel = ServiceLocator.Current.GetInstance<ClientFileUploadMessageBoxViewModel>();
            SimpleDialog dialog = WireUpDialogMessgaBox(clientfile, viewmodel);

            // Reset before showing, so a message set earlier on this view model instance does not
            // appear again.
            viewmodel.ErrorText = null;
            viewmodel.IsAttachment = true;
            viewmodel.RequirementText = requirementtext;
            ClientFileUploadMessageBoxViewModel.SupportedFileTypeAndSize = requirement;
            viewmodel.AttachmentUploadCallBack = attachmentUploadCallBack;
            viewmodel.ParentDialog = parent;
            // WireUpDialogMessgaBox already set DialogBody to this view; this assignment sets it
            // again.
            dialog.DialogBody = clientfile;
            dialog.Title = "上传附件";
            // Shown over Application.Current.MainWindow, not the window stored by SetParentWindow;
            // the cast gives null if that window is not a MetroWindow.
            await DialogManager.ShowMetroDialogAsync(System.Windows.Application.Current.MainWindow  as MetroWindow, dialog);
        }

        /// <summary>
        /// Links a view and its view model to a new SimpleDialog: the view model's HostDialog
        /// points at the dialog, and the view gets the view model as DataContext for its bindings.
        /// </summary>
        public SimpleDialog WireUpDialogMessgaBox(FrameworkElement view, DialogViewModelBase datacontext)                         
        {
            SimpleDialog dialog = new SimpleDialog();
            datacontext.HostDialog = dialog;
            dialog.DialogBody = view;
            view.DataContext = datacontext;
            return dialog;
        }
        /// <summary>
        ///进度条
        /// </summary>
        public async Task ShowProgressDialog(string message)
        {
            var mySettings = new MetroDialogSettings();

            mySettings.NegativeButtonText = "取消";

            // isCancelable is false, so the dialog offers no cancel button.
            _controller=await _currentWindow.ShowProgressAsync ("请稍候",message,false,mySettings);

        }
        /// <summary>
        /// Being async void, this version cannot be awaited; the interface version below returns
        /// the close task instead.
        /// </summary>
        public async void HideProgressDialog()
        {
            await _controller.CloseAsync();
        }

        public async Task ShowTextMessage(string message)
        {          
            MetroDialogSettings setting = new MetroDialogSettings();
            setting.AffirmativeButtonText = "确定";
            await _currentWindow.ShowMessageAsync("提示", message, MessageDialogStyle.Affirmative, setting);
            return;
        }

        /// <summary>
        /// Explicit interface implementation: calls through IMetroMessageBoxService reach this
        /// task-returning version, while calls on the class reach the async void one above.
        /// </summary>
        Task IMetroMessageBoxService.HideProgressDialog()
        {
            return _controller.CloseAsync();
        }
      

        public  async Task ShowUploadMultipleAttachmentMessageBox()
        {
            // A new BarListForm is created when none exists yet or the flag reports it is not
            // showing; otherwise the open window is left as it is.
            if (upLoadFilsFrom == null || ProgressBarLogic.isWindowShowing == false)
            {
                upLoadFilsFrom = new BarListForm();
                upLoadFilsFrom.Show();
                // While this static flag stays true, later calls create no new window.
                ProgressBarLogic.isWindowShowing = true;
            }
          
        }
    }
}
