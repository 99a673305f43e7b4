namespace Client.Infrastructure
{
    /// <summary>
    /// 支持的文件类型与其大小上限
    /// </summary>
    public class TypeSizeMapping
    {
        /// <summary>
        /// 小写的扩展名，带点，如 ".mp4"
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// 大小上限（字节）
        /// </summary>
        public long Size { get; set; }
    }
}
