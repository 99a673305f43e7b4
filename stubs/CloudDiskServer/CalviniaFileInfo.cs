// 替身：云盘文件服务器的文件信息（Calvinia.Contracts 在此无法获取）。
namespace Calvinia.Contracts.DataProvider
{
    /// <summary>
    /// 传输中的文件：名称、总长度、已传到的位置与本块数据
    /// </summary>
    public class CalviniaFileInfo
    {
        public string Name { get; set; }
        public long Length { get; set; }
        public long Offset { get; set; }
        public byte[] Data { get; set; }
    }
}
