// 替身：云盘的登录用户（Calvinia.Contracts 在此无法获取）。
namespace Calvinia.Contracts.Class.Login
{
    /// <summary>
    /// 登录用户
    /// </summary>
    public class Login
    {
        public string UserName { get; set; }
    }
}
