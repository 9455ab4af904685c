/*
 * One-byte file sub-commands; values 0x03 to 0x05 are unnamed here.
 */
namespace Robot.Framework
{
    #region x012b子命令集
    internal enum x012bSubCommand : byte
    {
        RegisterFile = 0x01,
        ConfirmUpload = 0x02,
        RequestKey = 0x06
    }
    #endregion
}
