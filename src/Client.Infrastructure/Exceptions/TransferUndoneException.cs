/*
 * Carries the CloudProcessInfo of an unfinished transfer: its error text becomes the exception
 * message and the whole result stays in Result, so a null result fails in the constructor.
 */
using System;
using Client.Infrastructure.MoocFileServiceReference;

namespace Client.Infrastructure.Exceptions
{
    /// <summary>
    /// 文件传输未完成
    /// </summary>
    public class TransferUndoneException : Exception
    {
        public TransferUndoneException(CloudProcessInfo result)
            : base(result.MZZ_ErrorMessage)
        {
            Result = result;
        }

        /// <summary>
        /// 失败的结果
        /// </summary>
        public CloudProcessInfo Result { get; private set; }
    }
}
