// Stand-in for the QQ protocol server: groups (information, notice, mutes, kicks, cards, joining,
// leaving and disbanding) and discussion groups, the Tencent web pages the group jobs read (reached
// through the test's proxy setting), and HttpConn (http://{httpconnIP}/cgi-bin/httpconn).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Script.Serialization;
using ProtoBuf;
using Robot.Framework.Utils;

namespace QQServer
{
    /// <summary>Marks the method that answers one HttpConn command: byte[] X(Account a, byte[] body) gives the reply body.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class HttpConnAttribute : Attribute
    {
        public uint Cmd { get; }
        public HttpConnAttribute(uint cmd) { Cmd = cmd; }
    }

    public partial class Server
    {
        private static readonly Random random = new Random();

        private static Member MemberOf(Group g, uint qq) => g?.Members.FirstOrDefault(m => m.QQ == qq);

        /// <summary>The creator, or a member with role bit 0.</summary>
        private static bool IsAdmin(Group g, uint qq)
        {
            Member m = MemberOf(g, qq);
            return m != null && (g.Creator == qq || (m.Role & 1) != 0);
        }

        private string Nick(uint qq) => State.Account(qq)?.Nick ?? "";

        private static uint Now => (uint)Util.GetTimeSpan(DateTime.Now);

        /// <summary>0x0017 push from a group (Sender = its ClusterId): u16 0 | empty token | body.</summary>
        private void PushGroup(IEnumerable<uint> to, Group g, ushort type, ByteBuffer body)
        {
            foreach (uint q in to.ToList())
                Push17(q, g.ClusterId, type, new ByteBuffer().Write((ushort)0).WriteToken(new byte[0]).Write(body.ToArray()).ToArray());
        }

        private static List<uint> MemberQQs(Group g) => g.Members.Select(m => m.QQ).ToList();

        private static byte[] Reply(byte sub, byte code, uint clusterId) => new ByteBuffer().Write(sub).Write(code).Write(clusterId).ToArray();

        /// <summary>ClusterSettingInPacket on failure: sub | 01 | UTF-8 message.</summary>
        private static byte[] Refuse(byte sub, string message) => new ByteBuffer().Write(sub).Write((byte)1).Write(Utf8(message)).ToArray();

        #region 群资料

        /// <summary>0x0002 sub 06 (u8 01 | u32 ExternalId): 06 | 00 | 00 | u32 ClusterId | u32 ExternalId | 11 bytes | u32 Creator | 10 bytes | u8 len | Name | 3 bytes | u8 len | Description | token | u16 MemberCount; an unknown group 06 | 01.</summary>
        [ClusterSub(0x06)]
        private byte[] ClusterInfo(Request r)
        {
            r.Body.ReadByte();
            Group g = State.Group(r.Body.ReadUInt32());
            if (g == null) return new byte[] { 0x06, 1 };
            byte[] name = Utf8(g.Name), description = Utf8(g.Description);
            return new ByteBuffer().Write((byte)0x06).Write((byte)0).Write((byte)0).Write(g.ClusterId).Write(g.ExternalId).Write(new byte[11]).Write(g.Creator)
                .Write(new byte[10]).Write((byte)name.Length).Write(name).Write(new byte[3]).Write((byte)description.Length).Write(description)
                .WriteToken(new byte[0]).Write((ushort)g.Members.Count).ToArray();
        }

        /// <summary>
        /// 0x0002 sub 72 (u32 ClusterId | u32 Next), members only (else 72 | 01). Next 0: 72 | 00 | u32 ClusterId | u32 ExternalId | u32 3 | u32 Creator | token Name | u32 Next 1 | u8 1 | u8 0.
        /// Next n: 72 | 00 | u32 ClusterId | u32 ExternalId | u32 2 | u32 next Next | u8 1 more / 0 done | PageSize members from n-1: u32 QQ | u8 0 | u8 Role.
        /// </summary>
        [ClusterSub(0x72)]
        private byte[] ClusterMembersList(Request r)
        {
            Group g = State.GroupById(r.Body.ReadUInt32());
            uint next = r.Body.ReadUInt32();
            if (MemberOf(g, r.QQ) == null) return new byte[] { 0x72, 1 };
            ByteBuffer buf = new ByteBuffer().Write((byte)0x72).Write((byte)0).Write(g.ClusterId).Write(g.ExternalId);
            if (next == 0)
                return buf.Write(3u).Write(g.Creator).WriteToken(Utf8(g.Name)).Write(1u).Write((byte)1).Write((byte)0).ToArray();
            List<Member> page = g.Members.Skip((int)next - 1).Take(PageSize).ToList();
            buf.Write(2u).Write(next + (uint)page.Count).Write((byte)(next - 1 + page.Count < g.Members.Count ? 1 : 0));
            foreach (Member m in page) buf.Write(m.QQ).Write((byte)0).Write(m.Role);
            return buf.ToArray();
        }

        /// <summary>0x0002 sub 8F (u32 ClusterId | u32 Offset | u32 Next), members only (else 8F | 01): 8F | 00 | u32 ClusterId | u32 Offset | u32 Next (0 on the last page) | PageSize members from Next: u32 QQ | token Card.</summary>
        [ClusterSub(0x8F)]
        private byte[] ClusterCards(Request r)
        {
            Group g = State.GroupById(r.Body.ReadUInt32());
            r.Body.ReadUInt32();
            uint next = r.Body.ReadUInt32();
            if (MemberOf(g, r.QQ) == null) return new byte[] { 0x8F, 1 };
            List<Member> page = g.Members.Skip((int)next).Take(PageSize).ToList();
            uint after = next + (uint)page.Count;
            ByteBuffer buf = new ByteBuffer().Write((byte)0x8F).Write((byte)0).Write(g.ClusterId).Write(next).Write(after < g.Members.Count ? after : 0u);
            foreach (Member m in page) buf.Write(m.QQ).WriteToken(Utf8(m.Card));
            return buf.ToArray();
        }

        /// <summary>0x0002 sub 7A (u32 ClusterId), members only (else 7A | 01): 7A | 00 | u32 ClusterId | token (64 bytes, the token 0x01DC takes).</summary>
        [ClusterSub(0x7A)]
        private byte[] ClusterToken(Request r)
        {
            Group g = State.GroupById(r.Body.ReadUInt32());
            if (MemberOf(g, r.QQ) == null) return new byte[] { 0x7A, 1 };
            return new ByteBuffer().Write((byte)0x7A).Write((byte)0).Write(g.ClusterId).WriteToken(NoticeToken(g, r.QQ)).ToArray();
        }

        private static byte[] NoticeToken(Group g, uint qq) => Utf8(("x7a/" + g.ExternalId + "/" + qq).PadRight(64, '.'));

        /// <summary>0x01DC (u32 ExternalId | token from 0x7A): u32 ExternalId | u32 QQ who changed it | time | token Title | token Notice; no reply to a wrong token.</summary>
        [Handles(0x01DC)]
        private byte[] Notice(Request r)
        {
            Group g = State.Group(r.Body.ReadUInt32());
            if (g == null || !r.Body.ReadToken().SequenceEqual(NoticeToken(g, r.QQ))) return null;
            return new ByteBuffer().Write(g.ExternalId).Write(g.NoticeBy).Write(g.NoticeTime).WriteToken(Utf8(g.NoticeTitle)).WriteToken(Utf8(g.Notice)).ToArray();
        }

        /// <summary>
        /// A member changes the notice (as the group's web page would): the online members get 0x0017 kind 0x0206 (u16 | token | 3 bytes | u32 ExternalId).
        /// </summary>
        public void ChangeNotice(uint externalId, uint qq, string title, string notice)
        {
            lock (State)
            {
                Group g = State.Group(externalId);
                g.NoticeTitle = title;
                g.Notice = notice;
                g.NoticeBy = qq;
                g.NoticeTime = DateTime.Now;
                PushGroup(MemberQQs(g), g, 0x0206, new ByteBuffer().Write(new byte[3]).Write(g.ExternalId));
            }
        }

        /// <summary>
        /// The creator sets or clears a member's administrator role (as the group's web page would): the online members get 0x0017 kind 0x002C (u16 | token | u32 ExternalId | u8 | u8 1 set / 0 clear | u32 QQ | u8).
        /// </summary>
        public void SetAdmin(uint externalId, uint qq, bool admin)
        {
            lock (State)
            {
                Group g = State.Group(externalId);
                Member m = MemberOf(g, qq);
                m.Role = (byte)(admin ? m.Role | 1 : m.Role & ~1);
                PushGroup(MemberQQs(g), g, 0x002C, new ByteBuffer().Write(g.ExternalId).Write((byte)0).Write((byte)(admin ? 1 : 0)).Write(qq).Write((byte)0));
            }
        }

        #endregion

        #region 管理

        /// <summary>Online members get 0x0017 kind 0x02DC: u16 | token | u32 ExternalId | u8 0C | u8 | u32 admin | time | u16 | u32 QQ (0: whole group) | u32 Time.</summary>
        private void PushMute(Group g, uint admin, uint qq, uint time)
        {
            PushGroup(MemberQQs(g), g, 0x02DC, new ByteBuffer().Write(g.ExternalId).Write((byte)0x0C).Write((byte)0).Write(admin).Write(DateTime.Now)
                .Write((ushort)0).Write(qq).Write(time));
        }

        /// <summary>0x0002 sub 7E (u32 ClusterId | 20 00 01 | u32 QQ | u32 Time, seconds up to 30 days, 0 lifts): 7E | 00 | u32 ClusterId and the 0x02DC push; 7E | 01 for a non-admin, a non-member or a longer time.</summary>
        [ClusterSub(0x7E)]
        private byte[] Mute(Request r)
        {
            Group g = State.GroupById(r.Body.ReadUInt32());
            r.Body.ReadBytes(3);
            uint qq = r.Body.ReadUInt32(), time = r.Body.ReadUInt32();
            Member m = MemberOf(g, qq);
            if (m == null || !IsAdmin(g, r.QQ) || time > 30 * 24 * 3600u) return Reply(0x7E, 1, g?.ClusterId ?? 0);
            m.MutedUntil = time == 0 ? 0 : Now + time;
            PushMute(g, r.QQ, qq, time);
            return Reply(0x7E, 0, g.ClusterId);
        }

        /// <summary>0x0002 sub 7D (u32 ClusterId | 20 | u32 FFFFFFFF on / 0 off): 7D | 00 | u32 ClusterId and the 0x02DC push with QQ 0; 7D | 01 for a non-admin.</summary>
        [ClusterSub(0x7D)]
        private byte[] MuteAll(Request r)
        {
            Group g = State.GroupById(r.Body.ReadUInt32());
            r.Body.ReadByte();
            uint time = r.Body.ReadUInt32();
            if (!IsAdmin(g, r.QQ)) return Reply(0x7D, 1, g?.ClusterId ?? 0);
            g.MuteAll = time;
            PushMute(g, r.QQ, 0, time);
            return Reply(0x7D, 0, g.ClusterId);
        }

        /// <summary>
        /// 0x0002 sub 02 (u32 ClusterId | u8 setting | u32 QQ | setting 05: 3 bytes | u8 Black | 3 bytes): 02 | 00 | u32 ClusterId, or 02 | 01 | UTF-8 message.
        /// Setting 01 invites a friend: the invitee gets 0x0017 kind 0x0057 mode 4 (u16 | token | u32 ExternalId | u8 | u8 4 | 4 bytes | u32 inviter | u8 | token invitation | token).
        /// Setting 05 removes a member (administrators only): see Kick.
        /// </summary>
        [ClusterSub(0x02)]
        private byte[] Setting(Request r)
        {
            Group g = State.GroupById(r.Body.ReadUInt32());
            byte setting = r.Body.ReadByte();
            uint qq = r.Body.ReadUInt32();
            if (MemberOf(g, r.QQ) == null) return Refuse(0x02, "你不是该群成员");
            if (setting == 0x05)
            {
                string error = Kick(g, r.QQ, qq);
                return error == null ? Reply(0x02, 0, g.ClusterId) : Refuse(0x02, error);
            }
            if (MemberOf(g, qq) != null) return Refuse(0x02, "对方已是群成员");
            if (State.Account(qq) == null) return Refuse(0x02, "QQ号码错误");
            g.Pending.RemoveAll(p => p.QQ == qq && p.By != 0);
            g.Pending.Add(new Pending { QQ = qq, By = r.QQ });
            PushGroup(new[] { qq }, g, 0x0057, new ByteBuffer().Write(g.ExternalId).Write((byte)0).Write((byte)4).Write(new byte[4]).Write(r.QQ).Write((byte)0)
                .WriteToken(InviteToken(g, qq, r.QQ)).WriteToken(new byte[0]));
            return Reply(0x02, 0, g.ClusterId);
        }

        private static byte[] InviteToken(Group g, uint qq, uint by) => Utf8("inv/" + g.ExternalId + "/" + qq + "/" + by);

        /// <summary>
        /// An administrator removes a member (not the creator); the online members, the removed one among them, get 0x0017 kind 0x0022 (u16 | token | u32 ExternalId | u8 | u32 QQ | u8 3 | u32 admin). Returns the refusal, or null.
        /// </summary>
        private string Kick(Group g, uint admin, uint qq)
        {
            if (!IsAdmin(g, admin)) return "没有权限";
            Member m = MemberOf(g, qq);
            if (m == null || qq == g.Creator) return "QQ号码错误";
            List<uint> to = MemberQQs(g);
            g.Members.Remove(m);
            PushGroup(to, g, 0x0022, new ByteBuffer().Write(g.ExternalId).Write((byte)0).Write(qq).Write((byte)3).Write(admin));
            return null;
        }

        /// <summary>0x0002 sub 09 (u32 ClusterId): 09 | 00 | u32 ClusterId, the other online members get 0x0017 kind 0x0022 (u16 | token | u32 ExternalId | u8 | u32 QQ | u8 1); 09 | 01 | u32 ClusterId for a non-member.</summary>
        [ClusterSub(0x09)]
        private byte[] Quit(Request r)
        {
            uint clusterId = r.Body.ReadUInt32();
            Group g = State.GroupById(clusterId);
            Member m = MemberOf(g, r.QQ);
            if (m == null) return Reply(0x09, 1, clusterId);
            g.Members.Remove(m);
            PushGroup(MemberQQs(g), g, 0x0022, new ByteBuffer().Write(g.ExternalId).Write((byte)0).Write(r.QQ).Write((byte)1));
            return Reply(0x09, 0, clusterId);
        }

        /// <summary>0x0002 sub 0D (u32 ClusterId), the creator's: 0D | 00 | u32 ClusterId, the group gone; 0D | 01 | u32 ClusterId for anyone else.</summary>
        [ClusterSub(0x0D)]
        private byte[] Disband(Request r)
        {
            uint clusterId = r.Body.ReadUInt32();
            Group g = State.GroupById(clusterId);
            if (g == null || g.Creator != r.QQ) return Reply(0x0D, 1, clusterId);
            State.Groups.Remove(g);
            return Reply(0x0D, 0, clusterId);
        }

        /// <summary>0x0002 sub 8E (u32 ClusterId | u32 QQ | 3 bytes | token Card | 4 bytes), own card or an administrator's: 8E | 00 | u32 ClusterId | u32 QQ; else 8E | 01.</summary>
        [ClusterSub(0x8E)]
        private byte[] Card(Request r)
        {
            Group g = State.GroupById(r.Body.ReadUInt32());
            uint qq = r.Body.ReadUInt32();
            r.Body.ReadBytes(3);
            string card = Encoding.UTF8.GetString(r.Body.ReadToken());
            if (!ChangeCard(g, r.QQ, qq, card)) return new byte[] { 0x8E, 1 };
            return new ByteBuffer().Write((byte)0x8E).Write((byte)0).Write(g.ClusterId).Write(qq).ToArray();
        }

        /// <summary>
        /// Sets a member's card when by is the member or an administrator; the member, if online, gets 0x0017 kind 0x002F (u16 | token | u32 ExternalId | 10 bytes | u32 PostIndex: the change's position in CardLog from 1), which HttpConn 0x514 reads.
        /// </summary>
        private bool ChangeCard(Group g, uint by, uint qq, string card)
        {
            Member m = MemberOf(g, qq);
            if (m == null || (by != qq && !IsAdmin(g, by))) return false;
            m.Card = card;
            g.CardLog.Add(new Member { QQ = qq, Card = card });
            PushGroup(new[] { qq }, g, 0x002F, new ByteBuffer().Write(g.ExternalId).Write(new byte[10]).Write((uint)g.CardLog.Count));
            return true;
        }

        #endregion

        #region 加群

        private static byte[] JoinToken(Group g, uint qq) => Utf8("t2/" + g.ExternalId + "/" + qq);

        private static byte[] RequestToken(Group g, uint qq) => Utf8("req/" + g.ExternalId + "/" + qq);

        /// <summary>
        /// 0x00AE type 2 (joining a group; the request's QQ is the group's ExternalId), for the 0x00AE dispatcher to call once it has read
        /// u16 Type | u32 QQ | token Code | token QQSession. Returns the whole reply: u16 2 | u8 0 | token (the one 0x0002 sub 08 option 01 takes);
        /// a group with Captcha set first answers u16 2 | u8 1 | token captcha picture Url (captcha.qq.com/getimage), and takes the code the picture shows with its session.
        /// An unknown group: u16 2 | u8 1 | empty token.
        /// </summary>
        private byte[] Token2(Request r, uint externalId, string code, string session)
        {
            Group g = State.Group(externalId);
            ByteBuffer buf = new ByteBuffer().Write((ushort)2);
            if (g == null) return buf.Write((byte)1).WriteToken(new byte[0]).ToArray();
            string expected;
            if (g.Captcha && !(State.Captchas.TryGetValue(session ?? "", out expected) && expected == code))
            {
                session = "s" + r.QQ + "x" + random.Next(100000, 999999);
                State.Captchas[session] = random.Next(1000, 9999).ToString();
                return buf.Write((byte)1).WriteToken(Utf8("http://captcha.qq.com/getimage?session=" + session)).ToArray();
            }
            State.Captchas.Remove(session ?? "");
            return buf.Write((byte)0).WriteToken(JoinToken(g, r.QQ)).ToArray();
        }

        /// <summary>The captcha picture: its bytes are the code it shows; header getqqsession names the session.</summary>
        [Serves("captcha.qq.com/getimage")]
        private WebReply CaptchaImage(WebRequestData r)
        {
            string session = r.Query["session"] ?? "", code;
            if (!State.Captchas.TryGetValue(session, out code)) return new WebReply { Status = 404 };
            WebReply reply = new WebReply { ContentType = "image/jpeg", Body = Utf8(code) };
            reply.Headers["getqqsession"] = session;
            return reply;
        }

        /// <summary>
        /// 0x0002 sub 08 (u32 ClusterId | u8 option | …): 08 | 00 | u32 ClusterId, or 08 | 01 | u32 ClusterId.
        /// 01 join (token from 0x00AE type 2 | 3 bytes | token Message | 9 bytes): the online administrators get 0x0017 kind 0x0054 (u16 | token | u32 ExternalId | u8 | u32 QQ | u8 len | Message | token key | token request).
        /// 02 agree / 03 refuse (u32 QQ | 02: u8 0 / 03: u8 len | Message | token request), administrators only: the one who asked gets 0x0055 (u16 | token | u32 ExternalId | u8 | u32 admin | u8 | token)
        /// or 0x0056 (u16 | token | u32 ExternalId | u8 | u32 admin | u8 len | Message | token); on agreeing the other online members but the admin get 0x0021 (see Joined).
        /// 0C accept / 0D decline an invitation (u32 inviter | 0C: u8 0 / 0D: u8 len | Message | token invitation): on accepting the other online members get 0x0021 marked invited.
        /// </summary>
        [ClusterSub(0x08)]
        private byte[] ClusterUpdate(Request r)
        {
            uint clusterId = r.Body.ReadUInt32();
            Group g = State.GroupById(clusterId);
            byte option = r.Body.ReadByte();
            if (g == null) return Reply(0x08, 1, clusterId);
            if (option == 0x01)
            {
                byte[] token = r.Body.ReadToken();
                r.Body.ReadBytes(3);
                string message = Encoding.UTF8.GetString(r.Body.ReadToken());
                if (MemberOf(g, r.QQ) != null || !token.SequenceEqual(JoinToken(g, r.QQ))) return Reply(0x08, 1, clusterId);
                g.Pending.RemoveAll(p => p.QQ == r.QQ && p.By == 0);
                g.Pending.Add(new Pending { QQ = r.QQ, Message = message });
                byte[] text = Utf8(message);
                PushGroup(MemberQQs(g).Where(q => IsAdmin(g, q)), g, 0x0054, new ByteBuffer().Write(g.ExternalId).Write((byte)0).Write(r.QQ)
                    .Write((byte)text.Length).Write(text).WriteToken(Utf8("key")).WriteToken(RequestToken(g, r.QQ)));
                return Reply(0x08, 0, clusterId);
            }
            uint qq = r.Body.ReadUInt32();
            byte length = r.Body.ReadByte();
            string reason = Encoding.UTF8.GetString(r.Body.ReadBytes(option == 0x03 || option == 0x0D ? length : 0u));
            byte[] given = r.Body.ReadToken();
            Pending pending;
            if (option == 0x02 || option == 0x03)
            {
                pending = g.Pending.FirstOrDefault(p => p.QQ == qq && p.By == 0);
                if (pending == null || !IsAdmin(g, r.QQ) || !given.SequenceEqual(RequestToken(g, qq))) return Reply(0x08, 1, clusterId);
                g.Pending.Remove(pending);
                if (option == 0x03)
                {
                    byte[] text = Utf8(reason);
                    PushGroup(new[] { qq }, g, 0x0056, new ByteBuffer().Write(g.ExternalId).Write((byte)0).Write(r.QQ).Write((byte)text.Length).Write(text).WriteToken(new byte[0]));
                    return Reply(0x08, 0, clusterId);
                }
                Joined(g, qq, r.QQ, false, r.QQ);
                PushGroup(new[] { qq }, g, 0x0055, new ByteBuffer().Write(g.ExternalId).Write((byte)0).Write(r.QQ).Write((byte)0).WriteToken(new byte[0]));
                return Reply(0x08, 0, clusterId);
            }
            pending = g.Pending.FirstOrDefault(p => p.QQ == r.QQ && p.By == qq);
            if (pending == null || !given.SequenceEqual(InviteToken(g, r.QQ, qq))) return Reply(0x08, 1, clusterId);
            g.Pending.Remove(pending);
            if (option == 0x0C) Joined(g, r.QQ, qq, true, r.QQ);
            return Reply(0x08, 0, clusterId);
        }

        /// <summary>Adds the member; the other online members but skip get 0x0017 kind 0x0021 (u16 | token | u32 ExternalId | u8 | u32 QQ | u8 3 invited / 1 | u32 admin or inviter).</summary>
        private void Joined(Group g, uint qq, uint by, bool invited, uint skip)
        {
            List<uint> to = MemberQQs(g).Where(q => q != skip).ToList();
            g.Members.Add(new Member { QQ = qq, Nick = Nick(qq) });
            PushGroup(to, g, 0x0021, new ByteBuffer().Write(g.ExternalId).Write((byte)0).Write(qq).Write((byte)(invited ? 3 : 1)).Write(by));
        }

        #endregion

        #region 讨论组

        /// <summary>Discussion-group replies: sub | ReplyCode | 00 | u32 ExternalId (0) | u32 ClusterId.</summary>
        private static byte[] SubjectReply(byte sub, byte code, uint clusterId) =>
            new ByteBuffer().Write(sub).Write(code).Write((byte)0).Write(0u).Write(clusterId).ToArray();

        /// <summary>Added members, if online, get 0x0017 kind 0x020C sub 3 (Sender = ClusterId; u16 | token | u32 0 | u8 3 | u32 QQ who added | time CreateTime | u16 n | n × u32 the other members).</summary>
        private void PushAddedToSubject(Subject s, uint by, IEnumerable<uint> added)
        {
            List<uint> others = s.Members.Where(q => q != by).ToList();
            foreach (uint q in added.ToList())
            {
                ByteBuffer body = new ByteBuffer().Write((ushort)0).WriteToken(new byte[0]).Write(0u).Write((byte)3).Write(by).Write(s.CreateTime).Write((ushort)others.Count);
                others.ForEach(o => body.Write(o));
                Push17(q, s.ClusterId, 0x020C, body.ToArray());
            }
        }

        /// <summary>Online members get 0x0017 kind 0x002C (Sender = ClusterId; u16 | token | u32 0 | u8 2 | u32 QQ who left).</summary>
        private void PushLeftSubject(Subject s, uint qq, IEnumerable<uint> to)
        {
            foreach (uint q in to.ToList())
                Push17(q, s.ClusterId, 0x002C, new ByteBuffer().Write((ushort)0).WriteToken(new byte[0]).Write(0u).Write((byte)2).Write(qq).ToArray());
        }

        /// <summary>0x0002 sub 30 (u8 1 | u32 0 | u8 len | Title | n × u32 QQ): 30 | 00 | 00 | u32 0 | u32 new ClusterId; the members get 0x020C sub 3.</summary>
        [ClusterSub(0x30)]
        private byte[] CreateSubject(Request r)
        {
            r.Body.ReadBytes(5);
            string title = Encoding.UTF8.GetString(r.Body.ReadBytes(r.Body.ReadByte()));
            Subject s = new Subject { ClusterId = State.Subjects.Select(t => t.ClusterId).DefaultIfEmpty(700000u).Max() + 1, Title = title, Creator = r.QQ };
            s.Members.Add(r.QQ);
            while (r.Body.Remaining >= 4)
            {
                uint q = r.Body.ReadUInt32();
                if (State.Account(q) != null && !s.Members.Contains(q)) s.Members.Add(q);
            }
            State.Subjects.Add(s);
            PushAddedToSubject(s, r.QQ, s.Members.Where(q => q != r.QQ));
            return SubjectReply(0x30, 0, s.ClusterId);
        }

        /// <summary>0x0002 sub 33 (u8 1 | u32 0 | u32 ClusterId), members only (else 33 | 01): 33 | 00 | 00 | u32 0 | u32 ClusterId | u32 Creator | u32 0 | time CreateTime | 12 bytes | u8 len | Title | per member: u32 QQ | u8 0.</summary>
        [ClusterSub(0x33)]
        private byte[] GetSubject(Request r)
        {
            r.Body.ReadBytes(5);
            Subject s = State.Subject(r.Body.ReadUInt32());
            if (s == null || !s.Members.Contains(r.QQ)) return new byte[] { 0x33, 1 };
            byte[] title = Utf8(s.Title);
            ByteBuffer buf = new ByteBuffer().Write(SubjectReply(0x33, 0, s.ClusterId)).Write(s.Creator).Write(0u).Write(s.CreateTime).Write(new byte[12])
                .Write((byte)title.Length).Write(title);
            s.Members.ForEach(q => buf.Write(q).Write((byte)0));
            return buf.ToArray();
        }

        /// <summary>0x0002 sub 31 (u8 1 | u32 0 | u32 ClusterId | u8 1 add / 2 remove | n × u32 QQ), members only, removing by the creator only: the reply as sub 30; added members get 0x020C sub 3, the online members and the removed 0x002C.</summary>
        [ClusterSub(0x31)]
        private byte[] ModifySubjectMember(Request r)
        {
            r.Body.ReadBytes(5);
            uint clusterId = r.Body.ReadUInt32();
            Subject s = State.Subject(clusterId);
            byte cmd = r.Body.ReadByte();
            List<uint> qqs = new List<uint>();
            while (r.Body.Remaining >= 4) qqs.Add(r.Body.ReadUInt32());
            if (s == null || !s.Members.Contains(r.QQ) || (cmd == 2 && s.Creator != r.QQ)) return SubjectReply(0x31, 1, clusterId);
            if (cmd == 1)
            {
                List<uint> added = qqs.Where(q => State.Account(q) != null && !s.Members.Contains(q)).Distinct().ToList();
                s.Members.AddRange(added);
                PushAddedToSubject(s, r.QQ, added);
            }
            else
                foreach (uint q in qqs.Where(s.Members.Contains).ToList())
                {
                    PushLeftSubject(s, q, s.Members);
                    s.Members.Remove(q);
                }
            return SubjectReply(0x31, 0, clusterId);
        }

        /// <summary>0x0002 sub 3D (u8 1 | u32 0 | u32 ClusterId | u8 len | Title), members only: the reply as sub 30.</summary>
        [ClusterSub(0x3D)]
        private byte[] SubjectTitle(Request r)
        {
            r.Body.ReadBytes(5);
            uint clusterId = r.Body.ReadUInt32();
            Subject s = State.Subject(clusterId);
            string title = Encoding.UTF8.GetString(r.Body.ReadBytes(r.Body.ReadByte()));
            if (s == null || !s.Members.Contains(r.QQ)) return SubjectReply(0x3D, 1, clusterId);
            s.Title = title;
            return SubjectReply(0x3D, 0, clusterId);
        }

        /// <summary>0x0002 sub 32 (u8 1 | u32 0 | u32 ClusterId), leaving: the reply as sub 30; the other online members get 0x002C.</summary>
        [ClusterSub(0x32)]
        private byte[] ExitSubject(Request r)
        {
            r.Body.ReadBytes(5);
            uint clusterId = r.Body.ReadUInt32();
            Subject s = State.Subject(clusterId);
            if (s == null || !s.Members.Remove(r.QQ)) return SubjectReply(0x32, 1, clusterId);
            PushLeftSubject(s, r.QQ, s.Members);
            return SubjectReply(0x32, 0, clusterId);
        }

        /// <summary>0x039B (u32 ClusterId): token UTF-8 request code, made once per discussion group; empty for a non-member.</summary>
        [Handles(0x039B)]
        private byte[] SubjectRequestCode(Request r)
        {
            Subject s = State.Subject(r.Body.ReadUInt32());
            if (s == null || !s.Members.Contains(r.QQ)) return new ByteBuffer().WriteToken(new byte[0]).ToArray();
            if (s.RequestCode == "") s.RequestCode = random.Next(100000, 999999).ToString();
            return new ByteBuffer().WriteToken(Utf8(s.RequestCode)).ToArray();
        }

        #endregion

        #region HttpConn

        [ProtoContract]
        public class ConnHead
        {
            [ProtoMember(4)] public ConnInfo Info { get; set; }
        }

        [ProtoContract]
        public class ConnInfo
        {
            [ProtoMember(1)] public uint QQ { get; set; }
            [ProtoMember(3)] public uint Cmd { get; set; }
        }

        /// <summary>
        /// POST http://{httpconnIP}/cgi-bin/httpconn: 28 | u32 head length | u32 body length | head (protobuf: 4 = {1 QQ, 3 Cmd}) | body TEA(HttpConnKey) | 29,
        /// answered in the same frame (empty head) by the [HttpConn(cmd)] method; HttpConnKey is the key 0x001D sub 26 hands out (the session key).
        /// With an htcmd in the query it is the image upload instead (ImageUpload).
        /// </summary>
        [Serves("/cgi-bin/httpconn")]
        private WebReply HttpConn(WebRequestData r)
        {
            if (r.Query["htcmd"] != null) return ImageUpload(r);
            ByteBuffer frame = new ByteBuffer(r.Body);
            frame.ReadByte();
            uint headLength = frame.ReadUInt32(), bodyLength = frame.ReadUInt32();
            ConnInfo info;
            using (MemoryStream head = new MemoryStream(frame.ReadBytes(headLength))) info = Serializer.Deserialize<ConnHead>(head).Info;
            Account a = State.Account(info.QQ);
            MethodInfo handler = typeof(Server).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .FirstOrDefault(m => m.GetCustomAttribute<HttpConnAttribute>()?.Cmd == info.Cmd);
            byte[] body = a == null ? null : new Crypter().Decrypt(frame.ReadBytes(bodyLength), a.Key);
            if (handler == null || body == null) return new WebReply { Status = 404 };
            byte[] reply = new Crypter().Encrypt((byte[])handler.Invoke(this, new object[] { a, body }), a.Key);
            return new WebReply { ContentType = "application/octet-stream", Body = new ByteBuffer().Write((byte)0x28).Write(0u).Write((uint)reply.Length).Write(reply).Write((byte)0x29).ToArray() };
        }

        [ProtoContract]
        public class SubjectIds
        {
            [ProtoMember(1)] public Result ret { get; set; }
            [ProtoMember(3)] public IdList Subjects { get; set; }
        }

        [ProtoContract]
        public class Result
        {
            [ProtoMember(1, IsRequired = true)] public int retcode { get; set; }
        }

        [ProtoContract]
        public class IdList
        {
            [ProtoMember(1)] public List<Id> Items { get; set; }
        }

        [ProtoContract]
        public class Id
        {
            [ProtoMember(1)] public uint ClusterId { get; set; }
        }

        /// <summary>HttpConn 0xC10, the account's discussion groups: protobuf 1 = {1 retcode 0} | 3 = {1 = [{1 ClusterId}]}.</summary>
        [HttpConn(0xC10)]
        private byte[] SubjectList(Account a, byte[] body)
        {
            return ProtoBytes(new SubjectIds
            {
                ret = new Result(),
                Subjects = new IdList { Items = State.Subjects.Where(s => s.Members.Contains(a.QQ)).Select(s => new Id { ClusterId = s.ClusterId }).ToList() }
            });
        }

        [ProtoContract]
        public class CardQuery
        {
            [ProtoMember(1)] public uint ExternalId { get; set; }
            [ProtoMember(7)] public uint Index { get; set; }
        }

        [ProtoContract]
        public class CardAnswer
        {
            [ProtoMember(1)] public uint ExternalId { get; set; }
            [ProtoMember(2)] public CardEntry Entry { get; set; }
            [ProtoMember(11)] public uint Index { get; set; }
        }

        [ProtoContract]
        public class CardEntry
        {
            [ProtoMember(1)] public uint QQ { get; set; }
            [ProtoMember(5)] public string Card { get; set; }
        }

        /// <summary>HttpConn 0x514 (protobuf 1 ExternalId | 7 Index: PostIndex - 1), members only: 1 ExternalId | 2 = {1 QQ, 5 Card} | 11 Index.</summary>
        [HttpConn(0x514)]
        private byte[] MemberCard(Account a, byte[] body)
        {
            CardQuery q;
            using (MemoryStream s = new MemoryStream(body)) q = Serializer.Deserialize<CardQuery>(s);
            Group g = State.Group(q.ExternalId);
            Member m = MemberOf(g, a.QQ) != null && q.Index < g.CardLog.Count ? g.CardLog[(int)q.Index] : null;
            return ProtoBytes(new CardAnswer { ExternalId = q.ExternalId, Entry = m == null ? null : new CardEntry { QQ = m.QQ, Card = m.Card }, Index = q.Index });
        }

        private static byte[] ProtoBytes(object o)
        {
            using (MemoryStream s = new MemoryStream())
            {
                Serializer.NonGeneric.Serialize(s, o);
                return s.ToArray();
            }
        }

        #endregion

        #region web

        /// <summary>bkn of an skey: hash 5381, hash += (hash &lt;&lt; 5) + c, 31 bits.</summary>
        private static int Bkn(string skey)
        {
            int hash = 5381;
            foreach (char c in skey) hash += (hash << 5) + c;
            return hash & 0x7fffffff;
        }

        /// <summary>The account whose skey cookie the request carries, when bkn matches it; else null.</summary>
        private Account WebAccount(WebRequestData r, string bkn)
        {
            string skey = Cookie(r, "skey");
            Account a = skey != null ? State.Accounts.FirstOrDefault(x => Skey(x) == skey) : null;
            return a != null && bkn == Bkn(Skey(a)).ToString() ? a : null;
        }

        /// <summary>The value of the named cookie the request carries, or null.</summary>
        private static string Cookie(WebRequestData r, string name)
        {
            string cookie;
            r.Headers.TryGetValue("Cookie", out cookie);
            Match m = Regex.Match(cookie ?? "", @"(?:^|[;,]\s*)" + name + "=([^;,]+)");
            return m.Success ? m.Groups[1].Value : null;
        }

        private static WebReply Json(object o) => new WebReply { ContentType = "application/json; charset=utf-8", Body = Utf8(new JavaScriptSerializer().Serialize(o)) };

        private static WebReply Ec(bool ok) => Json(new Dictionary<string, object> { { "ec", ok ? 0 : 1 } });

        /// <summary>POST qun.qq.com/cgi-bin/qun_mgr/search_group_members (gc, st, end, bkn), members only: {ec, count, mems: [{uin, nick, card, g, join_time, last_speak_time, qage, lv: {point, level}}]} for positions st to end.</summary>
        [Serves("qun.qq.com/cgi-bin/qun_mgr/search_group_members")]
        private WebReply SearchMembers(WebRequestData r)
        {
            var f = r.Form;
            Account a = WebAccount(r, f["bkn"]);
            Group g = State.Group(uint.Parse(f["gc"] ?? "0"));
            if (a == null || MemberOf(g, a.QQ) == null) return Ec(false);
            int st = int.Parse(f["st"]), end = int.Parse(f["end"]);
            var mems = g.Members.Skip(st).Take(end - st + 1).Select(m => new Dictionary<string, object>
            {
                { "uin", m.QQ }, { "nick", Nick(m.QQ) }, { "card", m.Card }, { "g", 0 }, { "join_time", 0 }, { "last_speak_time", 0 }, { "qage", 0 },
                { "lv", new Dictionary<string, object> { { "point", 0 }, { "level", m.Level } } }
            }).ToList();
            return Json(new Dictionary<string, object> { { "ec", 0 }, { "count", g.Members.Count }, { "mems", mems } });
        }

        /// <summary>POST qinfo.clt.qq.com/cgi-bin/qun_info/get_group_info_all (gc, bkn), members only: {ec, gName, levelname}.</summary>
        [Serves("qinfo.clt.qq.com/cgi-bin/qun_info/get_group_info_all")]
        private WebReply GroupInfoAll(WebRequestData r)
        {
            var f = r.Form;
            Account a = WebAccount(r, f["bkn"]);
            Group g = State.Group(uint.Parse(f["gc"] ?? "0"));
            if (a == null || MemberOf(g, a.QQ) == null) return Ec(false);
            return Json(new Dictionary<string, object> { { "ec", 0 }, { "gName", g.Name }, { "levelname", g.LevelNames } });
        }

        /// <summary>POST qinfo.clt.qq.com/cgi-bin/qun_info/set_group_card (u, name, gc, bkn): {ec} (0: changed, as ChangeCard).</summary>
        [Serves("qinfo.clt.qq.com/cgi-bin/qun_info/set_group_card")]
        private WebReply SetGroupCard(WebRequestData r)
        {
            var f = r.Form;
            Account a = WebAccount(r, f["bkn"]);
            return Ec(a != null && ChangeCard(State.Group(uint.Parse(f["gc"] ?? "0")), a.QQ, uint.Parse(f["u"] ?? "0"), f["name"] ?? ""));
        }

        /// <summary>POST qun.qq.com/cgi-bin/qun_mgr/delete_group_member (gc, ul, flag, bkn): {ec} (0: removed, as Kick).</summary>
        [Serves("qun.qq.com/cgi-bin/qun_mgr/delete_group_member")]
        private WebReply DeleteMember(WebRequestData r)
        {
            var f = r.Form;
            Account a = WebAccount(r, f["bkn"]);
            Group g = State.Group(uint.Parse(f["gc"] ?? "0"));
            return Ec(a != null && g != null && Kick(g, a.QQ, uint.Parse(f["ul"] ?? "0")) == null);
        }

        /// <summary>
        /// POST https admin.qun.qq.com/cgi-bin/qun_admin/transfer_discussion_group (gn, dc, bkn; cookies skey and p_skey of
        /// qun.qq.com), by a member of discussion group dc: it becomes a group named gn, its members kept and the caller its
        /// creator, {ec: 0, em: "", gc: the new group's number}; else {ec: 1, em: "无权操作"}.
        /// </summary>
        [Serves("admin.qun.qq.com/cgi-bin/qun_admin/transfer_discussion_group")]
        private WebReply TransferDiscussionGroup(WebRequestData r)
        {
            var f = r.Form;
            Account a = WebAccount(r, f["bkn"]);
            Subject s = State.Subject(uint.Parse(f["dc"] ?? "0"));
            if (a == null || Cookie(r, "p_skey") != QunPSkey(a) || s == null || !s.Members.Contains(a.QQ) || string.IsNullOrWhiteSpace(f["gn"]))
                return Json(new Dictionary<string, object> { { "ec", 1 }, { "em", "无权操作" } });
            Group g = new Group
            {
                ExternalId = State.Groups.Max(x => x.ExternalId) + 1, ClusterId = State.Groups.Max(x => x.ClusterId) + 1, Name = f["gn"], Creator = a.QQ,
                Members = s.Members.Select(q => new Member { QQ = q, Role = (byte)(q == a.QQ ? 1 : 0) }).ToList()
            };
            State.Groups.Add(g);
            State.Subjects.Remove(s);
            return Json(new Dictionary<string, object> { { "ec", 0 }, { "em", "" }, { "gc", g.ExternalId } });
        }

        /// <summary>
        /// GET web.qun.qq.com/cgi-bin/sys_msg/getmsg?bkn=: the join requests waiting in the groups the account administers, one
        /// &lt;dl data-seq data-type="1" data-uin data-nick data-gc data-gn data-msg data-op="0"&gt; each (the markup GetQunSysMsg reads); 403 without a matching bkn.
        /// </summary>
        [Serves("web.qun.qq.com/cgi-bin/sys_msg/getmsg")]
        private WebReply SysMsg(WebRequestData r)
        {
            Account a = WebAccount(r, r.Query["bkn"]);
            if (a == null) return new WebReply { Status = 403 };
            StringBuilder html = new StringBuilder("<html><body>");
            int seq = 0;
            foreach (Group g in State.Groups.Where(x => IsAdmin(x, a.QQ)))
                foreach (Pending p in g.Pending.Where(p => p.By == 0))
                    html.AppendFormat("<dl data-seq=\"{0}\" data-type=\"1\" data-uin=\"{1}\" data-nick=\"{2}\" data-gc=\"{3}\" data-gn=\"{4}\" data-msg=\"{5}\" data-op=\"0\"></dl>",
                        ++seq, p.QQ, HttpUtility.HtmlAttributeEncode(Nick(p.QQ)), g.ExternalId, HttpUtility.HtmlAttributeEncode(g.Name), HttpUtility.HtmlAttributeEncode(p.Message));
            return new WebReply { ContentType = "text/html; charset=utf-8", Body = Utf8(html.Append("</body></html>").ToString()) };
        }

        #endregion
    }
}
