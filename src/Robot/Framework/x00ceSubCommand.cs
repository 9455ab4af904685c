/*
 * Two-byte message-type codes; TempIM at 0x008d sits below the other two.
 */
using System;

namespace Robot.Framework
{
    internal enum x00ceSubCommand : UInt16
    {
        NormalIM = 0x00a6,
        DengLuIM = 0x00a7,
        TempIM = 0x008d
    }
}
