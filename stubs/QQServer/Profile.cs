// Stand-in for the QQ protocol server: the account's own signature.
using System;
using System.Text;
using Robot.Framework.Utils;

namespace QQServer
{
    public partial class Server
    {
        /// <summary>0x0067 MODIFY (u8 8B | token Signature) or DELETE (u8 82): u8 sub; online friends get 0x0017 kind 0x0041 (u16 | token | u32 QQ | time | u8 len | text).</summary>
        private byte[] ChangeSignature(Request r, byte sub)
        {
            r.Account.Signature = sub == 0x8B ? Encoding.UTF8.GetString(r.Body.ReadToken()) : "";
            byte[] text = Utf8(r.Account.Signature);
            foreach (Account f in OnlineFriends(r.Account))
                Push17(f.QQ, r.QQ, 0x0041, new ByteBuffer().Write((ushort)0).WriteToken(new byte[0]).Write(r.QQ)
                    .Write(DateTime.Now).Write((byte)text.Length).Write(text).ToArray());
            return new byte[] { sub };
        }
    }
}
