/*
 * Exposes the current user read-only; the example host sets only UserName.
 */
using Calvinia.Contracts.Class.Login;

namespace Client.Infrastructure.ServiceInterface
{
    /// <summary>
    /// 登录（由宿主程序提供）
    /// </summary>
    public interface ILoginBusinessService
    {
        Login CurrentUser { get; }
    }
}
