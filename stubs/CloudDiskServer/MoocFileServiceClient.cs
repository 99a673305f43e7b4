// 替身：Mooc 文件服务的服务引用（该服务在此无法获取）。
// 发布与删除都作用于 CalviniaDataLink 所用的同一个存储文件夹。
using System.IO;

namespace Client.Infrastructure.MoocFileServiceReference
{
    /// <summary>
    /// 发布的结果
    /// </summary>
    public class CloudProcessInfo
    {
        public bool M00_Succeeded { get; set; }
        public string M01_FilePath { get; set; }
        public long M02_FileLength { get; set; }
        public string MZZ_ErrorMessage { get; set; }
    }

    /// <summary>
    /// Mooc 文件服务：把存储里的临时文件发布到云盘，或删除它
    /// </summary>
    public class MoocFileServiceClient
    {
        private readonly string _serverLink;

        public MoocFileServiceClient(string serverLink)
        {
            _serverLink = serverLink;
        }

        /// <summary>
        /// 把临时文件发布到存储的 Published 文件夹
        /// </summary>
        public CloudProcessInfo PublishFile(string tempFileName)
        {
            string tempPath = Path.Combine(_serverLink, tempFileName);
            if (!File.Exists(tempPath))
            {
                return new CloudProcessInfo { M00_Succeeded = false, MZZ_ErrorMessage = "服务器上没有文件 " + tempFileName };
            }
            string publishedPath = Path.Combine(_serverLink, "Published", tempFileName);
            Directory.CreateDirectory(Path.GetDirectoryName(publishedPath));
            File.Copy(tempPath, publishedPath, true);
            return new CloudProcessInfo { M00_Succeeded = true, M01_FilePath = Path.GetFullPath(publishedPath), M02_FileLength = new FileInfo(publishedPath).Length };
        }

        /// <summary>
        /// 删除临时文件，不能删除时返回 false
        /// </summary>
        public bool DeleteTempFile(string tempFileName)
        {
            string tempPath = Path.Combine(_serverLink, tempFileName);
            if (!File.Exists(tempPath))
            {
                return false;
            }
            try
            {
                File.Delete(tempPath);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }
    }
}
