using System;
using System.IO;
using Client.CloudDiskControl.Log;
using Client.Infrastructure.Utilities;
using Xunit;

namespace Client.CloudDiskControl.Tests
{
    public class LogAndSizeTests
    {
        [Fact]
        public void WriteLogCreatesTheLogAndItsFolderThenAppends()
        {
            // A fresh random folder, so WriteLog must create the folder as well as the file.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "ClientLog.txt");

            LogCls.WriteLog(path, "第一条");
            LogCls.WriteLog(path, "第二条");

            string[] lines = File.ReadAllLines(path);
            // Each entry takes two lines with the message second; the second entry's first line
            // starts with dashes.
            Assert.Equal(4, lines.Length);
            Assert.Equal(new[] { "第一条", "第二条" }, new[] { lines[1], lines[3] });
            Assert.StartsWith("--------------------", lines[2]);
        }

        [Fact]
        public void ReadablizeBytesPicksTheLargestUnit()
        {
            Assert.Equal("512 B", FileSizeConvertor.ReadablizeBytes("512"));
            // 1536 / 1024 = 1.5; 10485760 = 10 × 1048576.
            Assert.Equal("1.5 KB", FileSizeConvertor.ReadablizeBytes("1536"));
            Assert.Equal("10 MB", FileSizeConvertor.ReadablizeBytes("10485760"));
        }
    }
}
