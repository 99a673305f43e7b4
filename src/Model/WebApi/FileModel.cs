namespace Model.WebApi
{
    /// <summary>
    /// Web API 返回的附件记录
    /// </summary>
    public class FileModel
    {
        public string Id { get; set; }
    }
}
