// Stand-in for the QQ protocol server: login completion, keep-alive, keys and cookies, status,
// and the lists a client fetches after login (friends, remarks, signatures, levels, groups).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using Robot.Framework.Utils;

namespace QQServer
{
    public partial class Server
    {
        /// <summary>Entries per page of the paged lists (0x0027, 0x003E, 0x0134), small so that paging runs.</summary>
        public int PageSize { get; set; } = 2;

        private static byte[] Utf8(string s) => Encoding.UTF8.GetBytes(s ?? "");

        private IEnumerable<Account> OnlineFriends(Account a) =>
            a.Friends.Where(IsOnline).Select(State.Account).Where(f => f != null);

        /// <summary>0x00EC completes a login (body ignored); a second login of the account tells the first (0x0017 kind 0x0030).</summary>
        [Handles(0x00EC)]
        private byte[] Online(Request r)
        {
            IPEndPoint old;
            if (online.TryGetValue(r.QQ, out old) && !old.Equals(r.From))
            {
                byte[] msg = Utf8("您的帐号在另一地点登录，您已被迫下线。");
                Push17(r.QQ, r.QQ, 0x0030, new ByteBuffer().Write((ushort)0).WriteToken(new byte[0]).Write((byte)0)
                    .Write((byte)msg.Length).Write(msg).Write(0x7F000001u).Write(0x7F000001u).ToArray());
            }
            online[r.QQ] = r.From;
            return new byte[0];
        }

        /// <summary>0x0058 keep-alive: u16 AliveCount | u8 QQStatus | u32 ServerTime.</summary>
        [Handles(0x0058)]
        private byte[] KeepAlive(Request r) =>
            new ByteBuffer().Write((ushort)online.Count).Write(r.Account.Status).Write(DateTime.Now).ToArray();

        /// <summary>0x00D1: 16 bytes x00d1key1 | token x00d1token1.</summary>
        [Handles(0x00D1)]
        private byte[] Keys(Request r) => new ByteBuffer().Write(r.Account.Key).WriteToken(Utf8("token" + r.QQ)).ToArray();

        /// <summary>0x001D: u8 sub | 00 | the sub's fields as x001dInPacket reads them (sub 26 ends with the HttpConn address 127.0.0.1; sub 33 pairs: uin, qun.qq.com).</summary>
        [Handles(0x001D)]
        private byte[] Key1D(Request r)
        {
            byte sub = r.Body.ReadByte();
            ByteBuffer buf = new ByteBuffer().Write(sub).Write((byte)0);
            switch (sub)
            {
                case 0x11: buf.Write(Utf8("clientkey" + r.QQ)); break;
                case 0x20: case 0x21: case 0x22: buf.Write(new byte[16]).Write(new byte[12]).Write((byte)0).Write(new byte[4]); break;
                case 0x26: byte[] token = Utf8("httpconn" + r.QQ); buf.Write(r.Account.Key).Write(new byte[12]).Write((byte)token.Length).Write(token).Write(new byte[] { 127, 0, 0, 1 }); break;
                case 0x33: buf.WriteToken(Utf8(Skey(r.Account))).WriteToken(Utf8("p" + Skey(r.Account))).Write((ushort)2).WriteToken(Utf8("uin")).WriteToken(Utf8("o" + r.QQ))
                    .WriteToken(Utf8("qun.qq.com")).WriteToken(Utf8(QunPSkey(r.Account))); break;
            }
            return buf.ToArray();
        }

        /// <summary>The web key this stand-in hands out for an account.</summary>
        public static string Skey(Account a) => "@" + a.SessionKey.Substring(0, 9);

        /// <summary>The p_skey of qun.qq.com this stand-in hands out for an account (0x001D sub 33, pair "qun.qq.com").</summary>
        public static string QunPSkey(Account a) => "q" + a.SessionKey.Substring(9, 9);

        /// <summary>Requests a client sends after login that want only an answer (bodies ignored).</summary>
        [Handles(0x0001)] private byte[] Update(Request r) => new byte[0];
        [Handles(0x0195)] private byte[] Folders(Request r) => new byte[0];
        [Handles(0x0169)] private byte[] Unknown0169(Request r) => new byte[0];
        [Handles(0x019B)] private byte[] Unknown019B(Request r) => new byte[0];
        [Handles(0x01A5)] private byte[] Unknown01A5(Request r) => new byte[0];
        [Handles(0x01AE)] private byte[] Unknown01AE(Request r) => new byte[0];
        [Handles(0x07FF)] private byte[] Unknown07FF(Request r) => new byte[0];
        [Handles(0x00D4)] private byte[] Unknown00D4(Request r) => new byte[0];
        [Handles(0x0391)] private byte[] GroupInfo(Request r) => new byte[0];
        [ClusterSub(0x36)] private byte[] ClusterPing(Request r) => new byte[] { 0x36, 0 };

        /// <summary>0x0027 (u32 StartPosition): u8 FF on the last page | per friend from StartPosition: u32 QQ | 8 bytes | u8 status | 29 bytes.</summary>
        [Handles(0x0027)]
        private byte[] OnlineList(Request r)
        {
            uint start = r.Body.ReadUInt32();
            List<uint> rest = r.Account.Friends.Where(q => q >= start).OrderBy(q => q).ToList();
            ByteBuffer buf = new ByteBuffer().Write((byte)(rest.Count <= PageSize ? 0xFF : 0));
            foreach (uint q in rest.Take(PageSize))
                buf.Write(q).Write(new byte[8]).Write(IsOnline(q) ? State.Account(q).Status : (byte)20).Write(new byte[29]);
            return buf.ToArray();
        }

        /// <summary>0x0126 (n × u32 QQ): n × (u32 QQ | u16 Header | u8 Age | u8 Gender | u8 len | Nick | 32 bytes).</summary>
        [Handles(0x0126)]
        private byte[] FriendInfo(Request r)
        {
            ByteBuffer buf = new ByteBuffer();
            while (r.Body.Remaining >= 4)
            {
                Account f = State.Account(r.Body.ReadUInt32());
                if (f == null) continue;
                byte[] nick = Utf8(f.Nick);
                buf.Write(f.QQ).Write((ushort)0).Write((byte)20).Write((byte)0).Write((byte)nick.Length).Write(nick).Write(new byte[32]);
            }
            return buf.ToArray();
        }

        /// <summary>0x003E remarks. GET (u8 0E | u32 NextQQ): 0E | 00 | u32 next page's first QQ (0 on the last page) | PageSize friends from NextQQ: u32 QQ | token Remark. MODIFY (u8 0F | u32 QQ | token Remark): 0F | 00.</summary>
        [Handles(0x003E)]
        private byte[] Remarks(Request r)
        {
            byte sub = r.Body.ReadByte();
            if (sub == 0x0F)
            {
                uint qq = r.Body.ReadUInt32();
                r.Account.Remarks[qq.ToString()] = Encoding.UTF8.GetString(r.Body.ReadToken());
                return new byte[] { sub, 0 };
            }
            uint next = r.Body.ReadUInt32();
            List<uint> rest = r.Account.Friends.Where(q => q >= next).OrderBy(q => q).ToList();
            ByteBuffer buf = new ByteBuffer().Write(sub).Write((byte)0).Write(rest.Count > PageSize ? rest[PageSize] : 0u);
            foreach (uint q in rest.Take(PageSize))
            {
                string remark;
                r.Account.Remarks.TryGetValue(q.ToString(), out remark);
                buf.Write(q).WriteToken(Utf8(remark));
            }
            return buf.ToArray();
        }

        /// <summary>0x0067 GET (u8 8C | n × u32 QQ): 8C | n × (u32 QQ | u32 time | token(00 | u8 len | text)).</summary>
        [Handles(0x0067)]
        private byte[] Signatures(Request r)
        {
            byte sub = r.Body.ReadByte();
            ByteBuffer buf = new ByteBuffer().Write(sub);
            if (sub != 0x8C) return ChangeSignature(r, sub);
            while (r.Body.Remaining >= 4)
            {
                Account a = State.Account(r.Body.ReadUInt32());
                if (a == null) continue;
                byte[] text = Utf8(a.Signature);
                buf.Write(a.QQ).Write(DateTime.Now).WriteToken(new ByteBuffer().Write((byte)0).Write((byte)text.Length).Write(text).ToArray());
            }
            return buf.ToArray();
        }

        /// <summary>0x005C (u8 Cmd | n × u32 QQ): u8 VIP | u16 ActiveDays | u16 Level | u16 UpgradeDays | n × (u32 QQ | u16 Level).</summary>
        [Handles(0x005C)]
        private byte[] Level(Request r)
        {
            r.Body.ReadByte();
            ByteBuffer buf = new ByteBuffer().Write((byte)0).Write((ushort)(r.QQ % 1000)).Write(LevelOf(r.QQ)).Write((ushort)3);
            while (r.Body.Remaining >= 4)
            {
                uint q = r.Body.ReadUInt32();
                buf.Write(q).Write(LevelOf(q));
            }
            return buf.ToArray();
        }

        private static ushort LevelOf(uint qq) => (ushort)(qq % 64);

        /// <summary>0x000D (u8 QQStatus | token StatusInfo): u8 30 (CHANGE_STATUS_OK); the account's online friends get 0x0081 (u32 QQ | u8 QQStatus).</summary>
        [Handles(0x000D)]
        private byte[] ChangeStatus(Request r)
        {
            r.Account.Status = r.Body.ReadByte();
            foreach (Account f in OnlineFriends(r.Account))
                Push(f.QQ, 0x0081, new ByteBuffer().Write(r.QQ).Write(r.Account.Status).ToArray());
            return new byte[] { 0x30 };
        }

        /// <summary>0x0134 (u16 Offset): u16 Offset | u16 MemberCount | u8 Finished (1 = last page) | MemberCount × (u32 ClusterId | u32 ExternalId | token Name).</summary>
        [Handles(0x0134)]
        private byte[] Groups(Request r)
        {
            ushort offset = r.Body.ReadUInt16();
            List<Group> mine = State.Groups.Where(g => g.Members.Any(m => m.QQ == r.QQ)).ToList();
            List<Group> page = mine.Skip(offset).Take(PageSize).ToList();
            ByteBuffer buf = new ByteBuffer().Write(offset).Write((ushort)page.Count).Write((byte)(offset + page.Count >= mine.Count ? 1 : 0));
            foreach (Group g in page) buf.Write(g.ClusterId).Write(g.ExternalId).WriteToken(Utf8(g.Name));
            return buf.ToArray();
        }

        /// <summary>0x0002 sub 0C (u32 ClusterId | u32 QQ…): 0C | 00 | u32 ClusterId | per member: u32 QQ | u8 Gender | token Nick.</summary>
        [ClusterSub(0x0C)]
        private byte[] Members(Request r)
        {
            Group g = State.GroupById(r.Body.ReadUInt32());
            if (g == null) return new byte[] { 0x0C, 1 };
            ByteBuffer buf = new ByteBuffer().Write((byte)0x0C).Write((byte)0).Write(g.ClusterId);
            foreach (Member m in g.Members) buf.Write(m.QQ).Write((byte)0).WriteToken(Utf8(State.Account(m.QQ)?.Nick ?? m.Nick));
            return buf.ToArray();
        }
    }
}
