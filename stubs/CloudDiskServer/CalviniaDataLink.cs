// 替身：云盘文件服务器的连接（Calvinia.Contracts 在此无法获取）。
// 服务器的存储就是本机上 serverLink 所指的文件夹。
using System;
using System.IO;
using Calvinia.Contracts.DataProvider;

namespace Calvinia.Contracts.Class
{
    /// <summary>
    /// 与文件服务器的连接：分块上传与下载
    /// </summary>
    public class CalviniaDataLink
    {
        private const int BlockSize = 2048000;

        /// <summary>
        /// 服务器地址：存储文件夹
        /// </summary>
        public string serverLink;

        /// <summary>
        /// 服务器上的文件信息，没有这个文件时为 null
        /// </summary>
        public CalviniaFileInfo FileGetInfo(string name)
        {
            FileInfo stored = new FileInfo(StorePath(name));
            if (!stored.Exists)
            {
                return null;
            }
            return new CalviniaFileInfo { Name = name, Length = stored.Length, Offset = stored.Length };
        }

        /// <summary>
        /// 把 Data 写到 Offset 处，返回 Offset 后移的文件
        /// </summary>
        public CalviniaFileInfo FileUpLoad2(CalviniaFileInfo file)
        {
            Directory.CreateDirectory(serverLink);
            using (FileStream fs = new FileStream(StorePath(file.Name), FileMode.OpenOrCreate, FileAccess.Write))
            {
                fs.Position = file.Offset;
                fs.Write(file.Data, 0, file.Data.Length);
            }
            return new CalviniaFileInfo { Name = file.Name, Length = file.Length, Offset = file.Offset + file.Data.Length };
        }

        /// <summary>
        /// 从 Offset 处读下一块，读完时 Data 为 null
        /// </summary>
        public CalviniaFileInfo FileDownLoad2(CalviniaFileInfo file)
        {
            using (FileStream fs = File.OpenRead(StorePath(file.Name)))
            {
                byte[] data = null;
                if (file.Offset < fs.Length)
                {
                    data = new byte[Math.Min(BlockSize, fs.Length - file.Offset)];
                    fs.Position = file.Offset;
                    fs.Read(data, 0, data.Length);
                }
                return new CalviniaFileInfo { Name = file.Name, Length = fs.Length, Offset = file.Offset, Data = data };
            }
        }

        private string StorePath(string name)
        {
            return Path.Combine(serverLink, name);
        }
    }
}
