/*
 * One-byte sub-commands, with upload and download told apart by values 1 and 2.
 */
namespace Robot.Framework
{
    #region x0129子命令集
    internal enum x0129SubCommand : byte
    {
        UploadToken = 0x01,
        DownloadKey = 0x02
    }
    #endregion
}
