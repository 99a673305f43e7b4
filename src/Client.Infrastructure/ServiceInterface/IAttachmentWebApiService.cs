/*
 * Looks up an attachment record by Id; the example host answers with only the Id set.
 */
using System.Threading.Tasks;
using Model.WebApi;

namespace Client.Infrastructure.ServiceInterface
{
    /// <summary>
    /// 附件的 Web API（由宿主程序提供）
    /// </summary>
    public interface IAttachmentWebApiService
    {
        Task<FileModel> GetAttachmentFileById(string id);
    }
}
