using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Calvinia.Contracts.DataProvider;
using Client.CloudDiskControl;
using Client.Infrastructure.Exceptions;
using Client.Infrastructure.MoocFileServiceReference;
using Client.Infrastructure.Utilities;
using Xunit;

namespace Client.CloudDiskControl.Tests
{
    /// <summary>
    /// 上传：经 DataLink 与 FileTransferUtilities 到替身服务器
    /// </summary>
    public class UploadTests
    {
        /// <summary>
        /// Percentages below are worked from this block size: 2.5 blocks give 40, 80, 100.
        /// </summary>
        private const int BlockSize = 2048000;

        [Fact]
        public void MainWindowTransferGoesOnAtServerOffsetThenPublishes()
        {
            // A unique name, so the server holds no earlier data, as the next assert checks.
            string fileName = "user_" + Guid.NewGuid().ToString("N") + ".bin";
            byte[] content = MakeFile(5000).Item2;
            Assert.Null(DataLink.Server.FileGetInfo(fileName));

            // 第一次发送一块后暂停
            CalviniaFileInfo file = new CalviniaFileInfo { Name = fileName, Length = content.Length, Data = content.Take(2000).ToArray() };
            // The server answers with the offset it has reached, here the 2000 bytes sent.
            file = DataLink.Server.FileUpLoad2(file);
            Assert.Equal(2000, file.Offset);

            // 第二次从服务器上的位置继续
            file = DataLink.Server.FileGetInfo(fileName);
            Assert.Equal(2000, file.Offset);
            // The loop's exit test needs Length set.
            file.Length = content.Length;
            while (file.Length != file.Offset)
            {
                file.Data = content.Skip((int)file.Offset).Take(2000).ToArray();
                file = DataLink.Server.FileUpLoad2(file);
            }

            // Only a name is passed, so this publishes what is already on the server rather than
            // sending a local file.
            CloudProcessInfo result = FileTransferUtilities.UploadFile(fileName);
            Assert.True(result.M00_Succeeded);
            Assert.Equal(content.Length, result.M02_FileLength);
            Assert.Equal(content, File.ReadAllBytes(result.M01_FilePath));
        }

        [Fact]
        public void UploadFileSendsBlocksReportsPersentAndPublishes()
        {
            Tuple<string, byte[]> local = MakeFile(BlockSize * 5 / 2);
            List<string> reports = new List<string>();

            CloudProcessInfo result = FileTransferUtilities.UploadFile(local.Item1, (path, persent) => reports.Add(path + " " + persent));

            Assert.Equal(new[] { local.Item1 + " 40", local.Item1 + " 80", local.Item1 + " 100" }, reports);
            Assert.Equal(local.Item2, File.ReadAllBytes(result.M01_FilePath));
        }

        [Fact]
        public void CanceledUploadStopsAtNextBlockAndGoesOnLater()
        {
            Tuple<string, byte[]> local = MakeFile(BlockSize * 4);
            string fileName = Path.GetFileName(local.Item1);

            // Cancelling inside the first progress report keeps the second block from being sent,
            // so the server stays at one block.
            Assert.Throws<TransferUndoneException>(() => FileTransferUtilities.UploadFile(local.Item1, (path, persent) => FileTransferUtilities.ConcelUploadFile(fileName)));
            Assert.Equal(BlockSize, DataLink.Server.FileGetInfo(fileName).Offset);

            List<double> progress = new List<double>();
            // Resuming from the server offset, the first report comes after block 2 of 4, giving
            // 0.5; this overload reports fractions, not percents.
            CloudProcessInfo result = FileTransferUtilities.UploadFile(local.Item1, progress.Add);
            Assert.Equal(new[] { 0.5, 0.75, 1 }, progress);
            Assert.Equal(local.Item2, File.ReadAllBytes(result.M01_FilePath));
        }

        [Fact]
        public void UploadFileFailsWhenNothingCanBePublished()
        {
            string emptyFile = MakeFile(0).Item1;

            // An empty file has nothing to publish; the failed result travels in the exception and
            // names the file.
            TransferUndoneException ex = Assert.Throws<TransferUndoneException>(() => FileTransferUtilities.UploadFile(emptyFile, (path, persent) => { }));
            Assert.False(ex.Result.M00_Succeeded);
            Assert.Contains(Path.GetFileName(emptyFile), ex.Result.MZZ_ErrorMessage);
        }

        [Fact]
        public void DeleteTempFileSaysWhetherItWasDeleted()
        {
            string localPath = MakeFile(10).Item1;
            FileTransferUtilities.UploadFile(localPath, (path, persent) => { });
            string fileName = Path.GetFileName(localPath);

            Assert.True(FileTransferUtilities.DeleteTempFile(fileName));
            Assert.Null(DataLink.Server.FileGetInfo(fileName));
            // The file is already gone, so a second delete gives false.
            Assert.False(FileTransferUtilities.DeleteTempFile(fileName));
        }

        /// <summary>
        /// 在临时文件夹里做一个给定长度的文件，返回路径与内容
        /// </summary>
        private static Tuple<string, byte[]> MakeFile(int length)
        {
            byte[] content = new byte[length];
            // Seeding with the length makes the content the same on every run.
            new Random(length).NextBytes(content);
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".bin");
            File.WriteAllBytes(path, content);
            return Tuple.Create(path, content);
        }
    }
}
