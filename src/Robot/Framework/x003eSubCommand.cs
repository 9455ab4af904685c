/*
 * One-byte sub-commands; GET and MODIFY are the adjacent values 0x0e and 0x0f.
 */
using System;

namespace Robot.Framework
{
    #region x003e子命令集
    internal enum x003eSubCommand : Byte
    {
        Option0D = 0x0d,
        GET = 0x0e,
        MODIFY = 0x0f
    }
    #endregion
}
