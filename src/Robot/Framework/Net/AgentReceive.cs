/*
 * Callbacks for a received 16-bit command with its payload, and for socket errors.
 */
using System;

namespace Robot.Framework.Net
{
    internal delegate void dAgentReceive(UInt16 cmd, byte[] data);
    internal delegate void dSocketException(Exception ex);
}
