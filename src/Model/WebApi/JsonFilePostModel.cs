/*
 * Holds the user, file name, server path and length of a published file.
 * FillWithCloudProcessInfoModel takes the path and length from the publish result, and the user
 * and name from the caller.
 */
using Client.Infrastructure.MoocFileServiceReference;

namespace Model.WebApi
{
    /// <summary>
    /// 上传发布成功后交给回调的文件信息
    /// </summary>
    public class JsonFilePostModel
    {
        public string UserName { get; set; }
        public string FileName { get; set; }
        public string FilePath { get; set; }
        public long FileLength { get; set; }

        /// <summary>
        /// 用发布结果与用户名、文件名填充
        /// </summary>
        public void FillWithCloudProcessInfoModel(CloudProcessInfo cloudProcessInfo, string userName, string fileName)
        {
            UserName = userName;
            FileName = fileName;
            FilePath = cloudProcessInfo.M01_FilePath;
            FileLength = cloudProcessInfo.M02_FileLength;
        }
    }
}
