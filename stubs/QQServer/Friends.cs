// Stand-in for the QQ protocol server: friends (add, answer, delete, look up, search), the add-me
// rules, profiles, avatar upload signs and likes. What one account does reaches the other as the
// pushes the client parses: 0x0017 kinds 0x00BB (request), 0x00BF (added), 0x00E7 (answered), and
// 0x0081 with status 02 (deleted).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ProtoBuf;
using Robot.Framework.Utils;

namespace QQServer
{
    public partial class Server
    {
        private static byte[] AddFriendToken(uint from, uint to) => Utf8("add" + from + ":" + to);

        private static void MakeFriend(Account a, uint qq)
        {
            if (!a.Friends.Contains(qq)) a.Friends.Add(qq);
        }

        /// <summary>0x00A8 reply: u8 Reply (0 = ok) | token Message.</summary>
        private static byte[] ReplyA8(byte reply, string message) => new ByteBuffer().Write(reply).WriteToken(Utf8(message)).ToArray();

        /// <summary>0x0017 push prefix the client skips: u16 | token.</summary>
        private static ByteBuffer Push17Head() => new ByteBuffer().Write((ushort)0).WriteToken(new byte[0]);

        /// <summary>
        /// 0x00A8 (u8 Agree | u32 QQ | token x18token | token x20token | token Message): u8 Reply | token Message.
        /// Agree 2 asks QQ, by QQ's add-me rule: 0 befriends at once (QQ gets 0x0017 kind 0x00BF), 1 and 4
        /// wait for QQ's answer (QQ gets 0x0017 kind 0x00BB: u16 | token | u8 0 | u8 len | Message | 30 bytes |
        /// u8 len | Nick), 2 refuses, 3 befriends when Message is the answer. Agree 3/4/5 answers QQ's
        /// request: 3 befriends both ways (QQ gets 0x00BF), 4 adds this account to QQ's list, 5 refuses
        /// (QQ gets 0x0017 kind 0x00E7: 23 bytes).
        /// </summary>
        [Handles(0x00A8)]
        private byte[] AddFriendRequest(Request r)
        {
            byte agree = r.Body.ReadByte();
            Account other = State.Account(r.Body.ReadUInt32());
            byte[] x18 = r.Body.ReadToken(), x20 = r.Body.ReadToken();
            string message = Encoding.UTF8.GetString(r.Body.ReadToken());
            if (other == null) return ReplyA8(1, "该用户不存在");
            if (agree == 2)
            {
                if (r.Account.Friends.Contains(other.QQ)) return ReplyA8(1, "对方已经是您的好友");
                if (!x18.SequenceEqual(AddFriendToken(r.QQ, other.QQ)) || x20.Length == 0) return ReplyA8(1, "验证失败");
                switch (other.AddMe)
                {
                    case 2:
                        return ReplyA8(1, "对方拒绝被添加为好友");
                    case 3:
                        if (other.Questions.Count < 2 || message != other.Questions[1]) return ReplyA8(1, "问题回答错误");
                        goto case 0;
                    case 0:
                        MakeFriend(r.Account, other.QQ);
                        MakeFriend(other, r.QQ);
                        Push17(other.QQ, r.QQ, 0x00BF, Push17Head().ToArray());
                        return ReplyA8(0, "");
                    default:
                        if (!other.Requests.Contains(r.QQ)) other.Requests.Add(r.QQ);
                        byte[] text = Utf8(message), nick = Utf8(r.Account.Nick);
                        Push17(other.QQ, r.QQ, 0x00BB, Push17Head().Write((byte)0).Write((byte)text.Length).Write(text)
                            .Write(new byte[30]).Write((byte)nick.Length).Write(nick).ToArray());
                        return ReplyA8(0, "");
                }
            }
            if (agree < 3 || agree > 5) return ReplyA8(1, "不支持的操作");
            if (!r.Account.Requests.Remove(other.QQ)) return ReplyA8(1, "没有该好友请求");
            if (agree != 5) MakeFriend(other, r.QQ);
            if (agree == 3)
            {
                MakeFriend(r.Account, other.QQ);
                Push17(other.QQ, r.QQ, 0x00BF, Push17Head().ToArray());
            }
            else Push17(other.QQ, r.QQ, 0x00E7, new byte[23]);
            return ReplyA8(0, "");
        }

        /// <summary>
        /// 0x0115 (token Key: the QQ number as text): u8 len | (u32 QQ | u8 0 | u8 QQStatus | 4 bytes | u8 n | Nick |
        /// u16 Header | u8 0 | 12 bytes area | token AddFriendToken | u16 0 | u8 Gender | u8 Age); len 0 for no such account.
        /// </summary>
        [Handles(0x0115)]
        private byte[] Lookup(Request r)
        {
            uint qq;
            Account a = uint.TryParse(Encoding.UTF8.GetString(r.Body.ReadToken()), out qq) ? State.Account(qq) : null;
            if (a == null) return new byte[] { 0 };
            byte[] nick = Utf8(a.Nick);
            byte[] record = new ByteBuffer().Write(a.QQ).Write((byte)0).Write(IsOnline(a.QQ) ? a.Status : (byte)20).Write(new byte[4])
                .Write((byte)nick.Length).Write(nick).Write((ushort)0).Write((byte)0).Write(new byte[12])
                .WriteToken(AddFriendToken(r.QQ, a.QQ)).Write((ushort)0).Write((byte)0).Write((byte)20).ToArray();
            return new ByteBuffer().Write((byte)record.Length).Write(record).ToArray();
        }

        /// <summary>0x000A (token Token | token QQ as text): u8 ReplyCode (0 = ok, 1 = no token or not a friend); both lists drop the friendship and QQ gets 0x0081 (u32 QQ | u8 02).</summary>
        [Handles(0x000A)]
        private byte[] DeleteFriend(Request r)
        {
            byte[] token = r.Body.ReadToken();
            uint qq;
            if (token.Length == 0 || !uint.TryParse(Encoding.UTF8.GetString(r.Body.ReadToken()), out qq) || !r.Account.Friends.Remove(qq))
                return new byte[] { 1 };
            State.Account(qq)?.Friends.Remove(r.QQ);
            Push(qq, 0x0081, new ByteBuffer().Write(r.QQ).Write((byte)2).ToArray());
            return new byte[] { 0 };
        }

        /// <summary>0x00B7 (u8 Type | u8 n | n × token Text): u8 0; the account's add-me questions become the texts.</summary>
        [Handles(0x00B7)]
        private byte[] Questions(Request r)
        {
            r.Body.ReadByte();
            byte n = r.Body.ReadByte();
            r.Account.Questions = Enumerable.Range(0, n).Select(_ => Encoding.UTF8.GetString(r.Body.ReadToken())).ToList();
            return new byte[] { 0 };
        }

        /// <summary>0x0004 (token Token | u8 1 | u8 AddMe, or token Token | u8 2 | u16 n | n × (u16 code | token value)): u8 ReplyCode (0 = OK, 1 = no token). Code 0x4E22 sets Nick.</summary>
        [Handles(0x0004)]
        private byte[] ModifyInfo(Request r)
        {
            if (r.Body.ReadToken().Length == 0) return new byte[] { 1 };
            if (r.Body.ReadByte() == 1)
            {
                r.Account.AddMe = r.Body.ReadByte();
                return new byte[] { 0 };
            }
            for (ushort n = r.Body.ReadUInt16(); n > 0; n--)
            {
                ushort code = r.Body.ReadUInt16();
                string value = Encoding.UTF8.GetString(r.Body.ReadToken());
                if (code == 0x4E22) r.Account.Nick = value;
                else r.Account.Profile[code.ToString("X4")] = value;
            }
            return new byte[] { 0 };
        }

        /// <summary>0x003C (u32 QQ): u32 QQ | u16 n | n × (u16 code | token data): 0x4E22 Nick, then the profile fields (n = 0 for no such account).</summary>
        [Handles(0x003C)]
        private byte[] Profile(Request r)
        {
            uint qq = r.Body.ReadUInt32();
            Account a = State.Account(qq);
            ByteBuffer buf = new ByteBuffer().Write(qq);
            if (a == null) return buf.Write((ushort)0).ToArray();
            buf.Write((ushort)(a.Profile.Count + 1)).Write((ushort)0x4E22).WriteToken(Utf8(a.Nick));
            foreach (var field in a.Profile) buf.Write(Convert.ToUInt16(field.Key, 16)).WriteToken(Utf8(field.Value));
            return buf.ToArray();
        }

        /// <summary>0x0061 (empty; who is online): u16 n | n × (u32 QQ | u8 Gender | u8 0 | u8 Age | u8 0 | u8 QQStatus | u8 len | Nick | 12 bytes area | u16 Header | 3 bytes), the online accounts but the asker.</summary>
        [Handles(0x0061)]
        private byte[] Search(Request r)
        {
            var found = State.Accounts.Where(a => a.QQ != r.QQ && IsOnline(a.QQ)).ToList();
            ByteBuffer buf = new ByteBuffer().Write((ushort)found.Count);
            foreach (Account a in found)
            {
                byte[] nick = Utf8(a.Nick);
                buf.Write(a.QQ).Write((byte)0).Write((byte)0).Write((byte)20).Write((byte)0).Write(a.Status)
                    .Write((byte)nick.Length).Write(nick).Write(new byte[12]).Write((ushort)0).Write(new byte[3]);
            }
            return buf.ToArray();
        }

        /// <summary>0x006D (u8 01; avatar upload sign): u8 01 | u8 0 (a sign follows) | u8 0 | u16 len | sign.</summary>
        [Handles(0x006D)]
        private byte[] UploadSign(Request r)
        {
            r.Account.UploadSigns++;
            byte[] sign = Utf8("sign" + r.QQ + ":" + r.Account.UploadSigns);
            return new ByteBuffer().Write((byte)1).Write((byte)0).Write((byte)0).Write((ushort)sign.Length).Write(sign).ToArray();
        }

        /// <summary>
        /// POST https cface.qq.com/cgi-bin/cface/upload3, multipart/form-data with clientuin, sign (HEX of the last 0x006D
        /// sign) and customfacefile (u8 03 | entries u8 type | u8 sub | u32 len | data; type 04 sub 03 is the picture): the
        /// picture becomes the avatar "face/{clientuin}"; 403 for a wrong sign.
        /// </summary>
        [Serves("cface.qq.com/cgi-bin/cface/upload3")]
        private WebReply UploadFace(WebRequestData r)
        {
            Dictionary<string, byte[]> parts = r.Parts;
            uint qq;
            Account a = parts.ContainsKey("clientuin") && uint.TryParse(Encoding.UTF8.GetString(parts["clientuin"]), out qq) ? State.Account(qq) : null;
            if (a == null || a.UploadSigns == 0 || !parts.ContainsKey("sign") || !parts.ContainsKey("customfacefile")
                || Encoding.UTF8.GetString(parts["sign"]) != Hex(Utf8("sign" + a.QQ + ":" + a.UploadSigns))) return new WebReply { Status = 403 };
            ByteBuffer file = new ByteBuffer(parts["customfacefile"]);
            file.ReadByte();
            while (file.Remaining >= 6)
            {
                ushort entry = file.ReadUInt16();
                byte[] data = file.ReadBytes(file.ReadUInt32());
                if (entry == 0x0403) State.Files["face/" + a.QQ] = data;
            }
            return WebReply.Text("ok");
        }

        [ProtoContract]
        private class LikeRequest
        {
            [ProtoMember(1)] public uint Command { get; set; }
            [ProtoMember(2)] public uint SubCommand { get; set; }
            [ProtoMember(4)] public LikeParams Params { get; set; }
        }

        [ProtoContract]
        private class LikeParams
        {
            [ProtoMember(11)] public uint QQ { get; set; }
        }

        [ProtoContract]
        private class LikeReply
        {
            [ProtoMember(1)] public uint Command { get; set; }
            [ProtoMember(2)] public uint SubCommand { get; set; }
            [ProtoMember(3, IsRequired = true)] public uint Result { get; set; }
        }

        /// <summary>
        /// 0x03E3 like (u32 n1 | u32 n2 | n1 bytes protobuf head | n2 bytes protobuf {1 Command 2021, 2 SubCommand,
        /// 4 {11 QQ}}): u32 0 | u32 n | n bytes protobuf {1 Command, 2 SubCommand, 3 Result (0 = liked, 1 = no such account)}.
        /// </summary>
        [Handles(0x03E3)]
        private byte[] Like(Request r)
        {
            uint head = r.Body.ReadUInt32(), length = r.Body.ReadUInt32();
            r.Body.ReadBytes(head);
            LikeRequest like = Serializer.Deserialize<LikeRequest>(new MemoryStream(r.Body.ReadBytes(length)));
            Account a = like.Command == 2021 ? State.Account(like.Params?.QQ ?? 0) : null;
            if (a != null) a.Likes++;
            MemoryStream reply = new MemoryStream();
            Serializer.Serialize(reply, new LikeReply { Command = like.Command, SubCommand = like.SubCommand, Result = a == null ? 1u : 0u });
            return new ByteBuffer().Write(0u).Write((uint)reply.Length).Write(reply.ToArray()).ToArray();
        }
    }
}
