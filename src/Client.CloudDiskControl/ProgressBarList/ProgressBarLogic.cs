/*
 * Holds upload-row state in two roles. The instance from GetInstance owns UploadFilesList, the row
 * controls, and fileNameList, their full file paths. The two lists stay index-aligned, so row i
 * belongs to path i, and AddListItem and ClearProgressBarList change both together. Each
 * ProgressBarControl also has its own ProgressBarLogic, whose StrStatus, DoublePersent and
 * StrFileName raise PropertyChanged for binding. The ProgressBarListSetPersent overloads that take
 * a name look rows up by full path, while ReSetItem and GetFilePathByName match on the file name
 * alone.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Client.CloudDiskControl.Log;

namespace Client.CloudDiskControl.ProgressBarList
{
    public class ProgressBarLogic : INotifyPropertyChanged
    {
        static ProgressBarLogic progressBarLogic = null;
        private ObservableCollection<ProgressBarControl> _uploadFilesList = new ObservableCollection<ProgressBarControl>();
        /// <summary>
        /// Full paths in the same order as UploadFilesList; an index found in one is used on the
        /// other.
        /// </summary>
        public List<string> fileNameList = new List<string>();
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// ProgressBarControl.BarUploadCircleRun compares labelStatus content against these texts,
        /// so changing one changes which state a row detects.
        /// </summary>
        public static string strStatusUploading = "上传中...";
        public static string strStatusUploadSuccess = "已完成！";
        public static string strStatusUploadFailed = "上传失败！";
        public static string strStatusUploadPause = "等待上传...";
        public static bool isWindowShowing = false;
        public ObservableCollection<ProgressBarControl> UploadFilesList
        {
            get
            {
                return _uploadFilesList;
            }
            set
            {
                // Replacing the whole collection notifies bindings; Add and Clear on the
                // collection notify through ObservableCollection itself.
                _uploadFilesList = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("UploadFilesList"));
                }
            }
        }
        /// <summary>
        /// Creates the shared instance on the first call; every later call returns that same
        /// object.
        /// </summary>
        public static ProgressBarLogic GetInstance()
        {
            if (progressBarLogic == null)
            {
                progressBarLogic = new ProgressBarLogic();
            }
            return progressBarLogic;
        }
        public string StrStatus
        {
            get
            {
                return strStatus;
            }
            set
            {
                strStatus = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("StrStatus"));
                }
            }
        }

        public double DoublePersent
        {
            get
            {
                return doublePersent;
            }
            set
            {
                doublePersent = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("DoublePersent"));
                    // The status follows the percent only while something listens to
                    // PropertyChanged. 100 sets the success text, 0 sets the failed text, and any
                    // other value leaves StrStatus unchanged. The comparison is exact, so 99.9
                    // keeps the current status.
                    if (DoublePersent == 100)
                    {
                        StrStatus = strStatusUploadSuccess;
                    }
                    else if (DoublePersent == 0)
                    {
                        StrStatus = strStatusUploadFailed;
                    }
                }
            }
        }

        public string StrFileName
        {
            get
            {
                return strFileName;
            }
            set
            {
                strFileName = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("StrFileName"));
                }
            }
        }
        /// <summary>
        /// 加入一个上传列表项到上传界面上
        /// </summary>
        /// <param name="status">要上传的文件时的状态大文本标志</param>
        /// <param name="upLoadFileName">要上传的文件名</param>
        public void AddListItem(string status, double valuePersent, string upLoadFileName)
        {
            // The duplicate check uses the full path. The same file added twice gives one row,
            // while same-named files in different folders give two rows.
            if (!fileNameList.Contains(upLoadFileName))
            {
                ProgressBarControl progressBarControl = new ProgressBarControl();
                // The row shows only the file name; the full path stays in fileNameList.
                progressBarControl.SetStatus(status, Path.GetFileName(upLoadFileName));
                progressBarControl.SetPersent(valuePersent);
                UploadFilesList.Add(progressBarControl);
                fileNameList.Add(upLoadFileName);
            }
        }
        string strStatus;
        double doublePersent;
        string strFileName;
        public void ReSetItem(string upLoadFileName)
        {
            //查找这个index
            int index = 0;
            // Finds the first path whose file name equals upLoadFileName. With two same-named
            // files in different folders, the row of the first one is reset.
            for (index = 0; index < fileNameList.Count; index++)
            {
                if (System.IO.Path.GetFileName(fileNameList[index]) == upLoadFileName)
                {
                    break;
                }
            }
            var progressbarControl = UploadFilesList[index];
            // Only exceptions thrown by ReSet itself are logged and swallowed.
            try
            {
                progressbarControl.ReSet(upLoadFileName);
            }
            catch (Exception ex)
            {
                LogCls.WriteLog(LogCls.LogPath, "<ProgressBarLogic.ReSetItem>__________" + ex.Message);
            }
        }

        /// <summary>
        /// Returns the first full path whose file name matches. With no match the input comes back
        /// unchanged, e.g. "a.txt" with no entry returns "a.txt".
        /// </summary>
        public string GetFilePathByName(string upLoadFileName)
        {
            for (int index = 0; index < fileNameList.Count; index++)
            {
                if (System.IO.Path.GetFileName(fileNameList[index]) == upLoadFileName)
                {
                    return fileNameList[index];
                }
            }

            return upLoadFileName;
        }
        /// <summary>
        /// Both lists are cleared together so their indexes stay aligned.
        /// </summary>
        public void ClearProgressBarList()
        {
            this.UploadFilesList.Clear();
            this.fileNameList.Clear();
        }


        /// <summary>
        /// Setting 100 on every row also switches each row's status to success through the
        /// DoublePersent setter.
        /// </summary>
        public void ProgressBarListSuccessAll()
        {
            foreach (ProgressBarControl progressBarControl in this.UploadFilesList)
            {
                progressBarControl.SetPersent(100);

            }
        }
        /// <summary>
        /// Setting 0 on every row also switches each row's status to failed through the
        /// DoublePersent setter.
        /// </summary>
        public void ProgressBarLisFailedAll()
        {
            foreach (ProgressBarControl progressBarControl in this.UploadFilesList)
            {
                progressBarControl.SetPersent(0);

            }
        }
        /// <summary>
        /// Matches the full path exactly, not the file name, and updates only the first match; an
        /// unknown path changes nothing.
        /// </summary>
        public void ProgressBarListSetPersent(string fileName, bool isSuccess)
        {
            int fileNameIndex = 0;
            for (fileNameIndex = 0; fileNameIndex < fileNameList.Count; fileNameIndex++)
            {
                if (fileNameList[fileNameIndex] == fileName)
                {
                    ProgressBarListSetPersent(fileNameIndex, isSuccess);
                    break;
                }
            }
        }
        /// <summary>
        /// The index must be valid for UploadFilesList. True maps to 100 and false to 0, which the
        /// row's setter turns into the success or failed status.
        /// </summary>
        public void ProgressBarListSetPersent(int index, bool isSuccess)
        {
            if (isSuccess)
            {
                this.UploadFilesList[index].SetPersent(100);
            }
            else
            {
                this.UploadFilesList[index].SetPersent(0);
            }
        }
        /// <summary>
        /// Uses the same exact full-path match but sets any percent; values other than 0 and 100
        /// leave the status text as it is.
        /// </summary>
        public void ProgressBarListSetPersent(string fileName,double persentValue)
        {
            int fileNameIndex = 0;
            for (fileNameIndex = 0; fileNameIndex < fileNameList.Count; fileNameIndex++)
            {
                if (fileNameList[fileNameIndex] == fileName)
                {
                    UploadFilesList[fileNameIndex].SetPersent(persentValue);
                    break;
                }
            }
        }
    }

}
