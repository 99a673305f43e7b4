/*
 * Uploads one chosen file to a server in chunks through DataLink.Server, resuming from the offset
 * the server reports, and holds a download path in the same background worker. The user picks a
 * file, which gets the login user name as a prefix. The upload button's text acts as the state: a
 * click on it starts the BackgroundWorker, cancels it or closes the window. The worker reports
 * progress to the bar and label on the UI thread. Once the button reaches the finish state,
 * OperationFile has FileTransferUtilities process the uploaded name on a task and passes a
 * JsonFilePostModel to the static FileUploadCallBack.
 */
using System;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using System.IO;
using System.Windows.Controls;
using System.Windows.Interop;
using Client.Infrastructure.MoocFileServiceReference;
using System.Runtime.InteropServices;
using Calvinia.Contracts.DataProvider;

using System.Windows.Media;
using MahApps.Metro.Controls;
using Microsoft.Win32;
using Client.Infrastructure.Utilities;
using Model.WebApi;
using System.Threading.Tasks;
using Client.CloudDiskControl.Log;
using Client.Infrastructure.Exceptions;
using Client.Infrastructure;

namespace Client.CloudDiskControl
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : MetroWindow
    {
        /// <summary>
        /// Static, so every window prefixes file names with the same user name; btnGetFile_Click
        /// reads it once when it builds fileName, so it must be set before a file is picked.
        /// </summary>
        public static string LoginUserName = "";
        /// <summary>
        /// Matches UpdateLabelUiText so that method can re-invoke itself through Dispatcher.Invoke
        /// from a background thread.
        /// </summary>
        private delegate void UpdateUiLabelTextDelegate(System.Windows.Controls.Label control, string text);

        /// <summary>
        /// Default button brush, restored by InitControls, by the pause state and when the bar
        /// reaches 100.
        /// </summary>
        private Brush backUpBunColor;

        private BackgroundWorker BackgroundWorker1 = new BackgroundWorker();
        /// <summary>
        /// Selects the DoWork branch: true uploads, false downloads; SendFile sets it true and
        /// StopSendFile sets it false.
        /// </summary>
        private bool IsUpload = true;
        /// <summary>
        /// Full local path of the chosen file; the download branch uses it as the target folder.
        /// </summary>
        private string filePath = "";
        /// <summary>
        /// Server-side name: user name, underscore, then the file's own name, e.g. user a and
        /// C:\x\b.mp4 give a_b.mp4.
        /// </summary>
        private string fileName = "";
        private DateTime fromData = new DateTime();

        /// <summary>
        /// btnUploadFile_Click and UpdateBtnUiText compare the button Content with these strings to
        /// decide the state, so editing one text changes that behaviour.
        /// </summary>
        private string statusSend = "发送";
        private string statusPause = "暂停";
        private string statusFinish = "完成";
        private string statusError = "失败";

        private string currentStatus = "";

        //上传成功后的回调函数
        private static Action<JsonFilePostModel> fileUploadCallBack;
        /// <summary>
        /// Shared by all windows; OperationFile invokes it with the built model only when it is not
        /// null.
        /// </summary>
        public static Action<JsonFilePostModel> FileUploadCallBack
        {
            get { return fileUploadCallBack; }
            set { fileUploadCallBack = value; }
        }

        //删除临时文件方法
        public async void DeleteTempFile(string tempFileName)
        {
            // Runs the deletion on a task and awaits its result.
            bool deleted = await Task.Factory.StartNew<bool>(() => FileTransferUtilities.DeleteTempFile(tempFileName));

            if (deleted)
            {
                // UpdateLabelUiText also switches the button to the finish text, so after either
                // outcome the next click closes the window.
                UpdateLabelUiText(label2, "删除文件成功。");
            }
            else
            {
                UpdateLabelUiText(label2, "删除失败，文件资源被占用，请稍后再传或更改文件名后再传(不推荐)。");
            }
        }


        /// <summary>
        /// Resets the button, bar and label for a newly chosen file; called after each confirmed
        /// pick.
        /// </summary>
        public void InitControls()
        {
            btnUploadFile.Content = statusSend;
            btnUploadFile.Background = backUpBunColor;
            progressBar1.Value = 0;
            label2.Content = "文件信息";
        }

        public MainWindow()
        {
            InitializeComponent();

            BackgroundWorker1.DoWork += new System.ComponentModel.DoWorkEventHandler(BackgroundWorker1_DoWork);
            BackgroundWorker1.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(BackgroundWorker1_ProgressChanged);
            BackgroundWorker1.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(BackgroundWorker1_RunWorkerCompleted);
            // Cloned after InitializeComponent so the default brush survives later Background
            // reassignments.
            backUpBunColor = btnUploadFile.Background.Clone();
        }

        private void btnGetFile_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            // Each supported Type gets a leading * and a trailing ;, joined into one filter
            // pattern.
            string fileType = ClientFileUploadMessageBoxViewModel.SupportedFileTypeAndSize.Aggregate(String.Empty, (current, kp) => current + "*" + kp.Type + ";");
            fileType.TrimEnd(';');
            openFileDialog.Filter = "支持的文件格式|" + fileType;
            // Path, name and controls change only when the user confirms a file.
            if ((bool)openFileDialog.ShowDialog())
            {
                filePath = openFileDialog.FileName;
                // Keeps the text after the last backslash; without one, LastIndexOf gives -1 and
                // the whole path is kept.
                fileName = LoginUserName + "_" + filePath.Substring(filePath.LastIndexOf("\\") + 1);
                txtFilePath.Text = fileName;
                InitControls();
            }
        }

        /// <summary>
        /// Pause text means a transfer is running, so the click cancels it; send text starts or
        /// resumes; finish text closes the window. The label is switched before the worker call so
        /// it names the next action.
        /// </summary>
        private void btnUploadFile_Click(object sender, RoutedEventArgs e)
        {
            if (btnUploadFile.Content.ToString() == statusPause)
            {
                UpdateBtnUiText(btnUploadFile, statusSend);
                StopSendFile();
            }
            else if (btnUploadFile.Content.ToString() == statusSend)
            {
                UpdateBtnUiText(btnUploadFile, statusPause);
                SendFile();
            }
            else if (btnUploadFile.Content.ToString() == statusFinish)
            {
                Close();
            }
        }

        public void SendFile()
        {
            // Set on every send because StopSendFile clears WorkerSupportsCancellation.
            BackgroundWorker1.WorkerReportsProgress = true;
            BackgroundWorker1.WorkerSupportsCancellation = true;
            IsUpload = true;
            // If a cancelled run is still finishing, this click only changes the button text made
            // by the caller.
            if (BackgroundWorker1.IsBusy)
                return;
            BackgroundWorker1.RunWorkerAsync();
        }

        public void StopSendFile()
        {
            // CancelAsync only sets CancellationPending; the DoWork loops check it after each
            // chunk, so the chunk in flight completes first.
            BackgroundWorker1.CancelAsync();
            BackgroundWorker1.WorkerSupportsCancellation = false;
            IsUpload = false;
        }
        /// <summary>
        /// 后台任务
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BackgroundWorker1_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                fromData = DateTime.Now;
                if (IsUpload)
                {
                    // Bytes per server call.
                    int bufSize = 2048000;
                    FileStream fs = File.OpenRead(filePath);         //先对文件进行只读操作
                    // Asks the server what it already holds under this name; its Offset lets the
                    // loop resume where an earlier upload stopped.
                    CalviniaFileInfo file = DataLink.Server.FileGetInfo(fileName);

                    // No server record means a fresh upload from byte zero.
                    if (file == null)
                    {
                        file = new CalviniaFileInfo();
                        file.Offset = 0;
                    }
                    file.Name = fileName;
                    file.Length = fs.Length;
                    // Equal offset and length mean the server already has every byte, so the user
                    // picks delete, finish or nothing instead of re-sending; a zero-length file
                    // with no record also lands here.
                    if (file.Length == file.Offset)
                    {
                        System.Windows.MessageBoxResult result = System.Windows.MessageBox.Show("文件已经存在！是否要删除服务器上的临时文件 ? \r“是”，删除临时文件(不推荐，文件一般资源被占用，很难删除)； \r“否”,使用临时文件继续转码发布到云盘； \r“取消”，不做任何操作。 ", "提示", System.Windows.MessageBoxButton.YesNoCancel, System.Windows.MessageBoxImage.Warning);
                        if (result == System.Windows.MessageBoxResult.Yes)
                        {
                            DeleteTempFile(file.Name);
                        }
                        else if (result == System.Windows.MessageBoxResult.No)
                        {
                            // Finish text set from the worker thread sends UpdateBtnUiText down
                            // its marshalling branch, which also starts OperationFile on the
                            // existing server file.
                            UpdateBtnUiText(btnUploadFile, statusFinish);
                        }
                        else if (result == System.Windows.MessageBoxResult.Cancel)
                        {
                            return;
                        }
                        return;
                    }


                    // Each pass reads the chunk at the current offset and sends it; the returned
                    // info carries the new Offset, so progress depends on the server advancing it.
                    // A 5,000,000-byte file goes as 2,048,000, 2,048,000, then 904,000 bytes.
                    while (file.Length != file.Offset)
                    {
                        // The last chunk is sized to the remaining bytes.
                        file.Data = new byte[(file.Length - file.Offset) <= bufSize ? (file.Length - file.Offset) : bufSize];
                        fs.Position = file.Offset;
                        fs.Read(file.Data, 0, file.Data.Length);
                        // The reported percent is Offset/Length*100 truncated: 2,048,000 of
                        // 5,000,000 reports 40.
                        file = DataLink.Server.FileUpLoad2(file);
                        (sender as BackgroundWorker).ReportProgress((int)((((double)file.Offset) / ((double)file.Length)) * 100), file.Offset.ToString() + "/" + file.Length.ToString());
                        // Checked after each chunk is sent, so a pause leaves the server offset at
                        // a chunk boundary that the next send resumes from.
                        if (BackgroundWorker1.CancellationPending)
                            break;
                    }
                    fs.Close();
                    fs.Dispose();
                    fs = null;
                }
                else
                {
                    // Download branch: fetches the server record for the same name; the offset is
                    // then taken from the local file.
                    CalviniaFileInfo file = DataLink.Server.FileGetInfo(fileName);
                    file.Name = fileName;
                    file.Offset = 0;
                    if (!Directory.Exists(filePath))
                        Directory.CreateDirectory(fileName);
                    FileStream fs = null;
                    // An existing final file is reopened under its own name; otherwise data goes
                    // to a .tz file that is renamed after the loop.
                    if (File.Exists(filePath + "\\" + fileName))
                        fs = new FileStream(filePath + "\\" + fileName, FileMode.OpenOrCreate);
                    else
                        fs = new FileStream(filePath + "\\" + fileName + ".tz", FileMode.OpenOrCreate);
                    // The local length becomes the resume offset, so data already written is not
                    // requested again.
                    file.Offset = fs.Length;
                    if (file.Offset != file.Length)
                    {
                        BinaryWriter writer = new BinaryWriter(fs);


                        // The server returns data from the requested offset; null Data ends the
                        // loop.
                        file = DataLink.Server.FileDownLoad2(file);
                        while (file.Data != null)
                        {
                            long leng = file.Offset;
                            // BinaryWriter.Seek takes an int, so larger offsets are reached by
                            // seeking int.MaxValue from the start, then stepping from the current
                            // position: 5,000,000,000 seeks 2,147,483,647, then 2,147,483,647,
                            // then 705,032,706.
                            if (leng >= int.MaxValue)
                            {
                                writer.Seek(int.MaxValue, SeekOrigin.Begin);
                                leng = leng - int.MaxValue;
                                while (leng > 0)
                                {
                                    if (leng >= int.MaxValue)
                                    {
                                        writer.Seek(int.MaxValue, SeekOrigin.Current);
                                        leng = leng - int.MaxValue;
                                    }
                                    else
                                    {
                                        writer.Seek((int)leng, SeekOrigin.Current);
                                        leng = 0;
                                    }
                                }
                            }
                            else
                                writer.Seek((int)leng, SeekOrigin.Begin);
                            writer.Write(file.Data);
                            // The new file length is the next request's offset, so the server is
                            // asked for the bytes after those just written.
                            file.Offset = fs.Length;
                            file.Data = null;
                            (sender as BackgroundWorker).ReportProgress((int)((((double)file.Offset) / ((double)file.Length)) * 100), file.Offset.ToString() + "/" + file.Length.ToString());
                            if (BackgroundWorker1.CancellationPending)
                                break;
                            file = DataLink.Server.FileDownLoad2(file);
                        }


                        writer.Close();
                        fs.Close();
                        // The partial .tz file takes its final name; a later run then opens that
                        // name and resumes from its length.
                        if (File.Exists(filePath + "\\" + fileName + ".tz"))
                        {
                            File.Move(filePath + "\\" + fileName + ".tz", filePath + "\\" + fileName);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // Any exception in either branch is shown and the button returns to send, so a
                // retry resumes from the stored offset.
                System.Windows.MessageBox.Show(ex.Message);
                UpdateBtnUiText(btnUploadFile, statusSend);
            }
        }

        //更新进度条
        private void BackgroundWorker1_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            // Raised on the UI thread because RunWorkerAsync was called from it, so controls are
            // set directly; UserState is the offset/length text.
            progressBar1.Visibility = Visibility.Visible;
            progressBar1.Value = e.ProgressPercentage;
            label2.Content = e.UserState.ToString();
            label2.UpdateLayout();
        }


        //任务已经完成
        private void BackgroundWorker1_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // Only a full bar counts as success; a paused or failed run leaves the last progress
            // text.
            if (progressBar1.Value == 100)
            {
                label2.Content = " 发送已经成功！  请等待服务器反馈结果。";
                label2.UpdateLayout();
            }

            // Runs on the UI thread, so UpdateBtnUiText takes its direct branch, which calls
            // OperationFile when the bar is at 100.
            UpdateBtnUiText(btnUploadFile, statusSend);
        }
        //线程阻塞的时候解决界面会假死 异步更新UI
        private async void UpdateBtnUiText(System.Windows.Controls.Button control, string text)
        {
            // From a worker thread it only queues the text change and starts OperationFile for the
            // finish text; on the UI thread it also recolours the button (red for send while
            // incomplete) and runs OperationFile whenever the bar is at 100.
            if (!Dispatcher.CheckAccess())
            {
                // Need to marshal to the UI thread
                Dispatcher.BeginInvoke(new Action(() => control.Content = text));
                if (text == statusFinish)
                {
                    OperationFile();
                }
                return;
            }

            control.Content = text;
            if (progressBar1.Value != 100)
            {
                if (text == statusSend)
                {
                    control.Background = new SolidColorBrush(Colors.Red);
                }
                else if (text == statusPause)
                {
                    control.Background = backUpBunColor;
                }
            }
            else
            {
                control.Background = backUpBunColor;
                OperationFile();
            }
        }

        //label直接显示文字
        private async void UpdateLabelUiText(System.Windows.Controls.Label control, string text)
        {
            // From another thread it re-invokes itself synchronously at Send priority so the
            // direct branch runs on the UI thread; both paths queue the switch to the finish text,
            // so the next click closes the window.
            if (!Dispatcher.CheckAccess())
            {
                // Need to marshal to the UI thread
                Dispatcher.Invoke(
                    System.Windows.Threading.DispatcherPriority.Send,
                    (UpdateUiLabelTextDelegate)UpdateLabelUiText,
                    control, text);
                Dispatcher.BeginInvoke(new Action(() => btnUploadFile.Content = statusFinish));
                return;
            }
            control.Content = text;
            Dispatcher.BeginInvoke(new Action(() => btnUploadFile.Content = statusFinish));
        }

        //异步操作文件信息 返回json参数传给回调
        public async void OperationFile()
        {
            //调用回调函数
            CloudProcessInfo result = null;
            JsonFilePostModel jsonFilePostModel = null;

            try
            {
                // UploadFile runs on a task; a TransferUndoneException carries a server result
                // whose error message is logged and shown.
                result = await Task.Factory.StartNew<CloudProcessInfo>(() => FileTransferUtilities.UploadFile(fileName));
                jsonFilePostModel = new JsonFilePostModel();
                jsonFilePostModel.FillWithCloudProcessInfoModel(result, LoginUserName, fileName);

                // The callback gets the model even when M00_Succeeded is false, and before the
                // label changes.
                FileUploadCallBack?.Invoke(jsonFilePostModel);

                UpdateLabelUiText(label2, result.M00_Succeeded ? "上传成功" : "上传失败");

            }
            catch (TransferUndoneException ex)
            {
                string msg = ex.Result.MZZ_ErrorMessage;
                // Written to both the error log and the general log.
                LogCls.WriteLog(LogCls.LogErrorPath, fileName + "  失败！ \r" + msg);
                LogCls.WriteLog(LogCls.LogPath, "<ChatRoomService.UploadFile>__________" + msg);
                UpdateLabelUiText(label2, "失败：" + msg);
            }
            catch (Exception ex)
            {
                UpdateLabelUiText(label2, "失败：" + ex.Message);
            }
        }
    }
}
