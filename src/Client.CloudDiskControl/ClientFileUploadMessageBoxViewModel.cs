/*
 * A view model for a MahApps Metro upload dialog lets the user pick up to ten files, checks them
 * against a static table of allowed extensions and size limits, queues them in the shared
 * ProgressBarLogic list and uploads them one at a time. Each upload hides the host dialog and then
 * takes one of two paths. The attachment path shows a Metro progress dialog and ends by calling
 * AttachmentUploadCallBack. The course-file path shows the upload list, reports progress to
 * ProgressBarLogic and ends by calling FileUploadCallBack. SupportedFileTypeAndSize must be
 * assigned before SelectFile or UploadFileByName runs, since both iterate it. Most failures are
 * logged and swallowed rather than rethrown.
 */
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Win32;
using Model.WebApi;
using Calvinia.Contracts.Class.Login;
using Calvinia.Contracts.DataProvider;
using Client.Infrastructure;
using Client.Infrastructure.Exceptions;
using Client.Infrastructure.MoocFileServiceReference;
using Client.Infrastructure.ServiceInterface;
using Client.Infrastructure.Utilities;
using Client.Infrastructure.ViewModel;
using Client.CloudDiskControl.Log;
using Client.CloudDiskControl.ProgressBarList;
using Microsoft.Practices.Prism.Commands;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Client.CloudDiskControl
{
    /// <summary>
    /// HostDialog, inherited from the base class, is the dialog this class hides before uploading
    /// and shows again after an attachment failure.
    /// </summary>
    public class ClientFileUploadMessageBoxViewModel : DialogViewModelBase
    {
        #region Fields

        private readonly ICourseCenterBusinessService _courseCenterBusinessService;
        private readonly IAttachmentWebApiService _attachmentWebApiService;
        public ILoginBusinessService _loginBusinessService;

        private int _uploadProgress;

        /// <summary>
        /// Holds the progress dialog of the latest attachment upload; WhenFailed closes it, so
        /// UploadAttachment must have set it first.
        /// </summary>
        private ProgressDialogController _controler;

        private string _errorText;
        private string _requirementText;
        #endregion

        #region Properties

        /// <summary>
        /// 父窗体
        /// </summary>
        public MahApps.Metro.Controls.Dialogs.BaseMetroDialog ParentDialog { get; set; }

        /// <summary>
        /// 当前课程
        /// </summary>
        public CourseViewModel CurrentCourse
        {
            // Read through the service on every access; no change notification is raised for it
            // here.
            get { return _courseCenterBusinessService.CurrentCourse; }
        }

        /// <summary>
        /// 回调函数
        /// </summary>
        public Action<FileModel> AttachmentSuccessCallBack { get; set; }

        /// <summary>
        /// 支持文件类型与大小的集合
        /// </summary>
        public static List<TypeSizeMapping> SupportedFileTypeAndSize { get; set; }

        /// <summary>
        /// 上传错误文本信息
        /// </summary>
        public string ErrorText
        {
            get
            {
                return _errorText;
            }
            set
            {
                _errorText = value;
                // Unlike RequirementText and UploadProgress, this setter notifies even when the
                // value is unchanged, so setting the same error again still refreshes bindings.
                RaisePropertyChanged(() => ErrorText);
            }
        }
        /// <summary>
        /// 要求文本信息
        /// </summary>
        public string RequirementText
        {
            get
            {
                return _requirementText;
            }
            set
            {
                // Equal values return early so no PropertyChanged is raised.
                if (value == _requirementText)
                    return;
                _requirementText = value;
                RaisePropertyChanged(() => RequirementText);
            }
        }

        /// <summary>
        /// 是否是附件
        /// </summary>
        public bool IsAttachment { get; set; }

        /// <summary>
        /// 回到函数
        /// </summary>
        public Action<JsonFilePostModel> FileUploadCallBack { get; set; }

        /// <summary>
        /// 回调函数
        /// </summary>
        public Action<FileModel> AttachmentUploadCallBack { get; set; }

        /// <summary>
        /// 进度
        /// </summary>
        public int UploadProgress
        {
            get { return _uploadProgress; }
            set
            {
                if (value == _uploadProgress)
                    return;
                _uploadProgress = value;
                RaisePropertyChanged(() => UploadProgress);
            }
        }
        

        /// <summary>
        /// Used only by ShowUploadList to open the upload list message box.
        /// </summary>
        private MetroMessageBoxService metroMessageBoxService = new MetroMessageBoxService();


        /// <summary>
        /// 选择文件命令
        /// </summary>
        public DelegateCommand SelectFileCommand { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public ClientFileUploadMessageBoxViewModel(ICourseCenterBusinessService courseCenterBusinessService, IAttachmentWebApiService attachmentWebApiService, ILoginBusinessService loginBusinessService)
        {
            _courseCenterBusinessService = courseCenterBusinessService;
            _attachmentWebApiService = attachmentWebApiService;
            _loginBusinessService = loginBusinessService;

            // Created without a can-execute predicate, so the command is always enabled.
            SelectFileCommand = new DelegateCommand(SelectFile);

            //注册事件
            if (!isRegistEvent)
            {
                isRegistEvent = true;
                // The static flag lets only the first constructed instance subscribe; later
                // instances never receive reUploadEvent, so re-uploads run on the first instance's
                // callbacks and IsAttachment.
                ProgressBarControl.reUploadEvent -= SetFileNameToUpload;
                ProgressBarControl.reUploadEvent += SetFileNameToUpload;
            }
        }
        #endregion

        public void SetFileNameToUpload(string theFileName)
        {
            // Resets the named item in the progress list, then looks up its stored full path and
            // uploads it again. The returned Task is not awaited.
            ProgressBarLogic.GetInstance().ReSetItem(theFileName);
            UploadFileByName(ProgressBarLogic.GetInstance().GetFilePathByName(theFileName));
        }


        /// <summary>
        /// 选择文件
        /// </summary>
        private async void SelectFile()
        {
            var openFileDialog = new OpenFileDialog();
            openFileDialog.Multiselect = true;  //允许选择多个文件

            // Builds the dialog filter from the table; with types ".pdf" and ".mp4" this gives
            // "*.pdf;*.mp4;".
            string suffixStr = SupportedFileTypeAndSize.Aggregate(string.Empty, (current, kp) => current + ("*" + kp.Type + ";"));
            suffixStr.TrimEnd(';');
            openFileDialog.Filter = "支持的文件格式|" + suffixStr;


            var ok = openFileDialog.ShowDialog();
            if (ok != null && ok.Value)
            {
                string fileName = string.Empty;

                // Open document
                System.IO.Stream stream = null;
                try
                {
                    // Opening the stream checks that the selection is readable; on failure the
                    // user sees the exception text and nothing is uploaded.
                    stream = openFileDialog.OpenFile();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);

                    stream = null;
                }


                if (stream != null)
                {
                    fileName = "";

                    // The limit is checked before any size check or queuing, so an 11-file
                    // selection uploads nothing.
                    if (openFileDialog.FileNames.Length > 10)
                    {
                        ErrorText = "请每次最多选取10个文件上传。";
                        return;
                    }
                    //检查文件大小
                    for(int i = 0; i < openFileDialog.FileNames.Length; i++) 
                    {
                        foreach (var kp in ClientFileUploadMessageBoxViewModel.SupportedFileTypeAndSize)
                        {
                            FileInfo fileInfo = new FileInfo(openFileDialog.FileNames[i]);
                            string extension = fileInfo.Extension.ToLower();
                            // Types must be lower case with the leading dot, because Extension
                            // returns e.g. ".PDF", lowered here to ".pdf". Files whose extension
                            // has no entry pass this check.
                            if (extension == kp.Type && fileInfo.Length > kp.Size)
                            {
                                // The limit is formatted with the invariant culture before
                                // ReadablizeBytes turns it into a readable size.
                                ErrorText = openFileDialog.FileNames[i] + "有误！\n这里要求上传的 " + kp.Type + " 文件不能大于" + FileSizeConvertor.ReadablizeBytes(kp.Size.ToString( CultureInfo.InvariantCulture)) + "，请尝试压缩、精简或重新选择文件";

                                // One oversized file aborts the whole batch; nothing has been
                                // added to the progress list yet.
                                return;
                            }
                        }
                    }
                    for(int i = 0; i < openFileDialog.FileNames.Length; i++) 
                    {
                        string name = openFileDialog.FileNames[i];
                        // Every selected file is listed as uploading before the first transfer
                        // starts. Files with no matching type are listed too, but UploadFileByName
                        // skips them.
                        ProgressBarLogic.GetInstance().AddListItem(ProgressBarLogic.strStatusUploading, 1d, name);
                    }
                    
                    for (int i = 0; i < openFileDialog.FileNames.Length; i++)
                    {
                        string picPath = openFileDialog.FileNames[i];
                        // Collects the paths joined by semicolons, e.g. "a.pdf;b.mp4;".
                        fileName += picPath+";";

                        // Each upload is awaited, so files transfer one after another in selection
                        // order.
                        await UploadFileByName(picPath);

                    }
                    
                    // Reached only after every upload in the batch has finished.
                    stream.Close();
                }
            }
        }

        /// <summary>
        /// 根据文件路径上传文件
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public async Task UploadFileByName(string fileName)
        {
            var lf = new FileInfo(fileName);

            // A path that no longer exists, for instance on a re-upload, returns silently without
            // touching the progress list.
            if (!lf.Exists)
            {
                return;
            }

            try
            {
                // Only the first entry whose type matches is used, because of the break below; a
                // file with no match is not uploaded.
                foreach(var kp in ClientFileUploadMessageBoxViewModel.SupportedFileTypeAndSize)
                {
                    if (lf.Extension.ToLower() != kp.Type)
                    {
                        continue;
                    }
                    //预上传完成之后，隐藏当前窗体
                    try
                    {
                        // The cast requires the application's main window to be a MetroWindow.
                        await MahApps.Metro.Controls.Dialogs.DialogManager.HideMetroDialogAsync((MetroWindow)Application.Current.MainWindow, this.HostDialog);
                    }
                    catch (Exception ex)
                    {
                        //在多文件上传中，窗体已经在第一次执行了Hide方法。
                        LogCls.WriteLog(LogCls.LogPath, "<ChatRoomService.UploadFileByName>-01__________" + ex.Message);
                    }

                    var uploadingFile = new FileInfo(fileName);

                    //选择的是一个附件
                    if (IsAttachment)
                    {
                        // With IsAttachment set, AttachmentUploadCallBack must be assigned; a null
                        // callback throws and is logged by the outer catch. The callback receives
                        // null after a failed upload.
                        var attachment = await UploadAttachment(uploadingFile);
                        AttachmentUploadCallBack(attachment);
                    }
                    //选择的课程视频
                    else
                    {
                        // Errors on this path are logged inside UploadFileAndCllBack, so they do
                        // not reach the outer catch.
                        await UploadFileAndCllBack(uploadingFile);
                    }
                    break;
                }
               
            }
            catch (Exception ex)
            {
                LogCls.WriteLog(LogCls.LogPath, "<ChatRoomService.UploadFileByName>-02__________" + ex.Message);
            }

           
        }
        /// <summary>
        /// Static, so it is shared by every instance for the process lifetime and is never reset
        /// here.
        /// </summary>
        private static bool isRegistEvent = false;

        /// <summary>
        /// 上传文件，并成功后回调
        /// </summary>
        /// <param name="uploadingFile"></param>
        private async Task UploadFileAndCllBack(FileInfo uploadingFile)
        {
            try
            {
                var upload = await UploadFile(uploadingFile);
                // Receives null when UploadFile caught a TransferUndoneException; any other upload
                // exception skips the callback and is logged below.
                this.FileUploadCallBack(upload);
            }
            catch (Exception ex)
            {
                LogCls.WriteLog(LogCls.LogPath, "<ChatRoomService.UploadFileAndCllBack>__________" + ex.Message);
            }
        }


        /// <summary>
        /// 初始化
        /// </summary>
        public async void ShowUploadList()
        {
            // Because this method is async void, a caller returns as soon as the first await
            // yields, without waiting for the box to close.
            await metroMessageBoxService.ShowUploadMultipleAttachmentMessageBox();
        }
        /// <summary>
        /// Delegate type matching ShowUploadList so it can be passed to Dispatcher.Invoke.
        /// </summary>
        public delegate void DeleFunc();
        /// <summary>
        /// 上传文件
        /// </summary>        
        public async  Task<JsonFilePostModel> UploadFile(FileInfo uploadingFile)
        {
            // Runs ShowUploadList on the UI thread, as UploadFile may be reached from code that is
            // not on it.
            System.Windows.Application.Current.Dispatcher.Invoke(
                DispatcherPriority.Normal, new DeleFunc(ShowUploadList));
            try
            {
                // Progress reports from the transfer are routed to the shared list by file path
                // and value.
                Action<string, double> setPersentDelege = new Action<string, double>(ProgressBarLogic.GetInstance().ProgressBarListSetPersent);                                                            
                // The blocking transfer runs on a pool thread so the awaiting caller does not
                // block.
                var cloudInfo = await Task.Factory.StartNew(() => FileTransferUtilities.UploadFile(uploadingFile.FullName, setPersentDelege));

                // The boolean overload marks the list item as finished, with true meaning success.
                ProgressBarLogic.GetInstance().ProgressBarListSetPersent(uploadingFile.FullName, true);

                var jmodel = new JsonFilePostModel();
                // Requires a logged-in user, since the current user's name is stored in the model.
                jmodel.FillWithCloudProcessInfoModel(cloudInfo, _loginBusinessService.CurrentUser.UserName, uploadingFile.Name);
                return jmodel;
            }
            catch (TransferUndoneException ex)
            {
                // Only TransferUndoneException is handled here; the item is marked failed and the
                // server's message goes to both the error log and the general log.
                string s = ex.Result.MZZ_ErrorMessage;

                ProgressBarLogic.GetInstance().ProgressBarListSetPersent(uploadingFile.FullName, false);
                LogCls.WriteLog(LogCls.LogErrorPath, uploadingFile.FullName + "  失败！ \r" + s);
                LogCls.WriteLog(LogCls.LogPath, "<ChatRoomService.UploadFile>__________" + s);
            }
            // Null tells the caller the transfer did not complete.
            return null;
        }
        

        /// <summary>
        /// 取消上传
        /// </summary>
        public static async void ConcelUploadFile(string uploadingFileName)
        {
            try
            {
                //文件取消上传方法
                Action concelAction = () => FileTransferUtilities.ConcelUploadFile(uploadingFileName);

                // Static and async void, so callers cannot await the cancellation; failures are
                // only logged.
                await Task.Factory.StartNew(concelAction);
            }
            catch (Exception ex)
            {

                LogCls.WriteLog(LogCls.LogPath, " 取消上传失败！ " + ex.Message);
                LogCls.WriteLog(LogCls.LogPath, "<ChatRoomService.ConcelUploadFile>__________" + ex.Message);
            }
        }
        #region 上传附件信息

        /// <summary>
        /// 上传附件
        /// </summary>        
        public async Task<FileModel> UploadAttachment(FileInfo uploadingFile)
        {
            // The dialog shows the file's full path, and its controller is kept in the field so
            // WhenFailed can close it.
            _controler = await DialogManager.ShowProgressAsync((MetroWindow)Application.Current.MainWindow, "上传中……", uploadingFile.FullName);

            try
            {
                // The controller's SetProgress is passed as the progress callback, so the dialog
                // tracks the transfer directly.
                var cloudInfo = await Task.Factory.StartNew(() => FileTransferUtilities.UploadFile(uploadingFile.FullName, _controler.SetProgress));


                var jmodel = new JsonAttachmentRegistrationModel();
                jmodel.FillWithCloudProcessInfoModel(cloudInfo, _loginBusinessService.CurrentUser.UserName, uploadingFile.Name);
                var attachment = await _attachmentWebApiService.GetAttachmentFileById("111");

                // Checked first because the dialog may already have been closed.
                if (_controler.IsOpen)
                {
                    await _controler.CloseAsync();
                }

                //操作完成后，显示父窗口。上传附件回调的时候
                if (this.ParentDialog != null)
                    await DialogManager.ShowMetroDialogAsync((MetroWindow)Application.Current.MainWindow, this.ParentDialog);
                // The parent dialog is shown again before the result goes back to
                // UploadFileByName.
                return attachment;
            }
            catch (Exception ex)
            {
                // WhenFailed is async void, so this method returns null without waiting for the
                // error message to be dismissed.
                WhenFailed(uploadingFile.Name);
                LogCls.WriteLog(LogCls.LogPath, "<ChatRoomService.UploadAttachment>__________" + ex.Message);
            }
            return null;
        }
        /// <summary>
        /// 上传失败
        /// </summary>
        private async void WhenFailed(string fileName)
        {
            // Closes the progress dialog first so the error message is not hidden behind it.
            if (_controler.IsOpen)
            {
                await _controler.CloseAsync();
            }

            // The dialog result is not used; awaiting only waits until the user dismisses the
            // message.
            MessageDialogResult customOkResult = await DialogManager.ShowMessageAsync((MetroWindow)Application.Current.MainWindow,
             " 失败", 
             fileName + "上传文件时发生了错误导致上传失败。\r\n" +
                "<1>如果您上传的是Office文档，请核查：\r\n1 您的Office文档是或否有密码保护。\r\n2 您的Office文档是否含有受保护的内容。\r\n3 请不要上传使用WPF或者其他编辑工具编辑过的文档。\r\n4 您是否还在编辑Office文档，没有关闭它就开始上传了。\r\n5 尽量把Word文档，Excel表格，Powerpoint幻灯片保存成docx,xlsx,pptx格式后上传。\r\n6 如果您不知道您的Offce文档哪里存在问题，请将文档转换为xps格式后上传。\r\n\r\n" +
                "<2>如果您上传的是PDF文档,请核查：\r\n1 您的PDF文档是或否有密码保护。\r\n2 如果您不知道您的Pdf文档哪里存在问题，请将文档转换为Xps格式后上传。\r\n\r\n" +
                "<3>如果您上传的是较大视频，请核查:\r\n1 您的网络条件是否良好。\r\n\r\n如果还是无法上传，请联系客服。");

            // After the message, the upload dialog is shown again so the user can choose another
            // file.
            await DialogManager.ShowMetroDialogAsync((MetroWindow)Application.Current.MainWindow, this.HostDialog);
        }

        /// <summary>
        /// 取消时
        /// </summary>
        public override async void OnMessageBoxCancel()
        {
            //隐藏上传的这个窗体
            await DialogManager.HideMetroDialogAsync((MetroWindow)Application.Current.MainWindow, this.HostDialog);
            //显示父窗体
            if (this.ParentDialog != null)
                await DialogManager.ShowMetroDialogAsync((MetroWindow)Application.Current.MainWindow, this.ParentDialog);
        }

        #endregion
    }
}
