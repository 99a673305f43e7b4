/*
 * Appends timestamped entries to text log files at a path the caller gives, with two static
 * default paths for normal and error logs. WriteLog creates the folder and file on the first write
 * and opens the file in append mode after that. Each entry is a dashed header line with the
 * current local time, followed by the details text.
 */
using System;
using System.Linq;
using System.IO;


namespace Client.CloudDiskControl.Log
{
    public class LogCls
    {
        /// <summary>
        /// 存放文件的访问路径
        /// </summary>
        public static string LogPath = "C:\\Log\\ClientLog.txt";
        public static string LogErrorPath = "C:\\Log\\ClientErrorLog.txt";

        /// <summary>
        /// 读取文件记录
        /// </summary>
        /// <param name="path">日志文件路径</param>
        public static void ReadRecord(string path)
        {
            // The false argument turns off byte-order-mark encoding detection; on an empty file
            // ReadLine returns null and the ToString call throws.
            StreamReader sr = new StreamReader(path, false);
            string str = sr.ReadLine().ToString();
            sr.Close();
        }

        /// <summary>
        /// 写入日志
        /// </summary>
        /// <param name="path">日志文件路径</param>
        /// <param name="details">日志内容</param>
        public static void WriteLog(string path, string details)
        {
            //文件是否存在，不能存在则进行创建
            if (!File.Exists(path))
            {
                // GetDirectoryName gives the folder part, e.g. C:\Log for the default paths;
                // CreateDirectory does nothing when the folder already exists.
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                //创建File文件流
                FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write);
                //创建日志文件写入流
                StreamWriter sw = new StreamWriter(fs);
                //开始写入
                sw.WriteLine("--------------------" + DateTime.Now.ToString() + " : --------------------");
                sw.WriteLine(details);

                //关闭流
                sw.Close();
                fs.Close();
            }
            else
            {
                // FileMode.Append opens the existing file positioned at its end, so earlier
                // entries are kept.
                FileStream fs = new FileStream(path, FileMode.Append);
                StreamWriter sw = new StreamWriter(fs);

                // DateTime.Now.ToString formats with the current culture, so the header format
                // depends on the machine's settings.
                sw.WriteLine("--------------------" + DateTime.Now.ToString() + " : --------------------");
                sw.WriteLine(details);
                //关闭流
                sw.Close();
                fs.Close();
            }
        }
    }
}
