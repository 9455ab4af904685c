/*
 * One-byte join and invite sub-commands; codes 0x04 to 0x0b have no name here.
 */
namespace Robot.Framework
{
    #region x0002子命令集
    internal enum x0002x08SubCommand : byte
    {
        RequestJoin = 0x01,
        ApproveJoin = 0x02,
        RejectJoin = 0x03,
        AcceptInvite = 0x0c,
        DeclineInvite = 0x0d
    }
    #endregion
}
