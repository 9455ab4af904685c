// TEMPORARY (friends worktree only, removed before the final commit): a 0x00AE answer until the
// messaging helper's dispatcher merges.
using Robot.Framework.Utils;

namespace QQServer
{
    public partial class Server
    {
        /// <summary>0x00AE (u16 Type | u32 QQ | token Code | token QQSession): u16 Type | u8 0 | token Token.</summary>
        [Handles(0x00AE)]
        private byte[] TempToken(Request r)
        {
            ushort type = r.Body.ReadUInt16();
            uint qq = r.Body.ReadUInt32();
            return new ByteBuffer().Write(type).Write((byte)0).WriteToken(Utf8("ae" + r.QQ + ":" + type + ":" + qq)).ToArray();
        }
    }
}
