namespace Model.WebApi
{
    /// <summary>
    /// 附件登记信息：与上传发布的文件信息相同
    /// </summary>
    public class JsonAttachmentRegistrationModel : JsonFilePostModel
    {
    }
}
