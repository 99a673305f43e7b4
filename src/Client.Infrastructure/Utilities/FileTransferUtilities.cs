/*
 * Sends a local file to the server in chunks through CalviniaDataLink, resuming at the offset of
 * the server's copy. MoocFileServiceClient then publishes it by its bare file name, and a failed
 * publish or a cancel becomes TransferUndoneException. ConcelUploadFile marks a name in a shared
 * set under a lock, and the upload loop checks that set after each chunk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Calvinia.Contracts.Class;
using Calvinia.Contracts.DataProvider;
using Client.Infrastructure.Exceptions;
using Client.Infrastructure.MoocFileServiceReference;

namespace Client.Infrastructure.Utilities
{
    /// <summary>
    /// 文件传输：分块上传到服务器，再发布到云盘
    /// </summary>
    public static class FileTransferUtilities
    {
        private const string ServerLink = "ServerLink";
        private const int BufSize = 2048000;
        private static readonly CalviniaDataLink _dataLink = new CalviniaDataLink { serverLink = ServerLink };

        /// <summary>
        /// 要取消上传的文件名（不含文件夹）
        /// </summary>
        private static readonly HashSet<string> _canceledFiles = new HashSet<string>();

        /// <summary>
        /// 发布服务器上已有的临时文件
        /// </summary>
        public static CloudProcessInfo UploadFile(string tempFileName)
        {
            CloudProcessInfo result = new MoocFileServiceClient(ServerLink).PublishFile(tempFileName);
            if (!result.M00_Succeeded)
            {
                throw new TransferUndoneException(result);
            }
            return result;
        }

        /// <summary>
        /// 从服务器上的副本停下处继续分块上传本地文件，每块后报告文件路径与已发送的百分比，然后发布
        /// </summary>
        public static CloudProcessInfo UploadFile(string filePath, Action<string, double> setPersent)
        {
            string fileName = Path.GetFileName(filePath);
            lock (_canceledFiles)
            {
                // Drops any cancel requested before this start, so it cannot stop the new upload
                // at once.
                _canceledFiles.Remove(fileName);
            }
            using (FileStream fs = File.OpenRead(filePath))
            {
                // A copy on the server supplies the Offset to resume from; with none, a new info
                // holding only the name is used.
                CalviniaFileInfo file = _dataLink.FileGetInfo(fileName) ?? new CalviniaFileInfo { Name = fileName };
                file.Length = fs.Length;
                while (file.Offset < file.Length)
                {
                    // A 5000000-byte file starting at offset 0 goes in chunks of 2048000, 2048000
                    // and 904000 bytes, reported as 40.96, 81.92 and 100.
                    file.Data = new byte[Math.Min(BufSize, file.Length - file.Offset)];
                    fs.Position = file.Offset;
                    fs.Read(file.Data, 0, file.Data.Length);
                    // The returned info replaces the local one, and its Offset drives the next
                    // seek and the next loop test.
                    file = _dataLink.FileUpLoad2(file);
                    setPersent(filePath, file.Offset * 100d / file.Length);
                    lock (_canceledFiles)
                    {
                        // Remove both checks and clears the request, so one cancel ends one
                        // upload, and only after its latest chunk has already been sent.
                        if (_canceledFiles.Remove(fileName))
                        {
                            throw new TransferUndoneException(new CloudProcessInfo { MZZ_ErrorMessage = fileName + " 已取消上传" });
                        }
                    }
                }
            }
            return UploadFile(fileName);
        }

        /// <summary>
        /// 同上，进度以 0 到 1 报告
        /// </summary>
        public static CloudProcessInfo UploadFile(string filePath, Action<double> setProgress)
        {
            // Divides by 100, so 40.96 becomes 0.4096; the path is dropped.
            return UploadFile(filePath, (path, persent) => setProgress(persent / 100));
        }

        /// <summary>
        /// 在下一块时停止该文件的上传
        /// </summary>
        public static void ConcelUploadFile(string fileName)
        {
            lock (_canceledFiles)
            {
                _canceledFiles.Add(fileName);
            }
        }

        /// <summary>
        /// 删除服务器上的临时文件，返回是否已删除
        /// </summary>
        public static bool DeleteTempFile(string tempFileName)
        {
            return new MoocFileServiceClient(ServerLink).DeleteTempFile(tempFileName);
        }
    }
}
