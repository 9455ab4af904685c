// Stand-in for the QQ protocol server: messages. It relays what one account says to the accounts
// it concerns (friend 0x00CD, group 0x0002 sub 2A, discussion group sub 3B, temporary session
// 0x00E2), hands out the tokens and sessions these need (0x00AE, sub 73, 0x00E0 and the web page
// its sigT comes from), recalls group messages (0x03F7), takes image and group voice uploads
// (0x0352 with its HTTP upload, 0x0388), and says things for accounts that are not connected.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Robot.Framework.Utils;

namespace QQServer
{
    public partial class Group
    {
        /// <summary>The last Sequence given to a message in the group.</summary>
        public uint Sequence { get; set; }
        public List<Said> Said { get; set; } = new List<Said>();
    }

    public partial class Subject
    {
        public uint Sequence { get; set; }
    }

    /// <summary>One group message (fragment) as the server keeps it for a recall.</summary>
    public class Said
    {
        public uint Sequence { get; set; }
        public uint Sender { get; set; }
        public uint MessageId { get; set; }
        public uint Time { get; set; }
    }

    public partial class Server
    {
        /// <summary>Image uploads: resid by the hex of the ukey handed out for it.</summary>
        private readonly Dictionary<string, string> uploads = new Dictionary<string, string>();
        /// <summary>Number and time of the message whose fragments are arriving, by sender and message.</summary>
        private readonly Dictionary<string, Tuple<ushort, DateTime>> stamps = new Dictionary<string, Tuple<ushort, DateTime>>();
        /// <summary>The last message push to each account: command, sequence, body.</summary>
        private readonly Dictionary<uint, Tuple<ushort, ushort, byte[]>> lastPush = new Dictionary<uint, Tuple<ushort, ushort, byte[]>>();
        private uint messageIds = (uint)new Random().Next(0x7FFF);

        /// <summary>FontStyle as the client writes it: 00 | B | G | R | size | flag | 86 02 00 | u8 len | UTF-8 name | 00 00.</summary>
        private static readonly byte[] Font = new ByteBuffer().Write(new byte[] { 0, 0, 0, 0, 9, 0, 0x86, 0x02, 0x00 }).Write((byte)Utf8("宋体").Length).Write(Utf8("宋体")).Write(new byte[2]).ToArray();

        #region 推送

        /// <summary>Pushes as Push does, keeping the frame so that PushAgain can send it once more.</summary>
        private void Deliver(uint to, ushort command, byte[] body)
        {
            IPEndPoint at;
            if (!online.TryGetValue(to, out at)) return;
            ushort sequence = (ushort)(Interlocked.Increment(ref pushSeq) & 0x7FFF);
            lastPush[to] = Tuple.Create(command, sequence, body);
            Send(at, State.Account(to), command, sequence, body);
        }

        /// <summary>0x0017 push as Push17 writes it: u32 Sender | u32 Receiver | u32 Seq | 4 bytes IP | u16 port | u16 Type | body.</summary>
        private void Deliver17(uint to, uint sender, ushort type, byte[] body)
        {
            Deliver(to, 0x0017, new ByteBuffer().Write(sender).Write(to).Write((uint)Interlocked.Increment(ref pushSeq))
                .Write(new byte[] { 127, 0, 0, 1 }).Write((ushort)Port).Write(type).Write(body).ToArray());
        }

        /// <summary>Sends the last message push to the account again under its sequence, as a server does when the acknowledgement was lost.</summary>
        public bool PushAgain(uint qq)
        {
            lock (State)
            {
                IPEndPoint at;
                Tuple<ushort, ushort, byte[]> p;
                if (!online.TryGetValue(qq, out at) || !lastPush.TryGetValue(qq, out p)) return false;
                Send(at, State.Account(qq), p.Item1, p.Item2, p.Item3);
                return true;
            }
        }

        /// <summary>The number and time shared by the fragments of one message: a new pair for its first fragment.</summary>
        private Tuple<ushort, DateTime> Stamp(string key, bool first)
        {
            Tuple<ushort, DateTime> s;
            if (first || !stamps.TryGetValue(key, out s))
                stamps[key] = s = Tuple.Create((ushort)++messageIds, DateTime.Now);
            return s;
        }

        /// <summary>
        /// NormalIM as the client reads it after 0x00CE's kind: u16 0 | u16 0 | u32 Sender | u32 Receiver | 16 bytes | u16 MsgType |
        /// u16 Number | time | u16 | MsgType 0x0B: u32 | u8 TotalFragments | u8 FragmentSequence | u16 | u8 AutoReply (2 = auto) |
        /// 8 bytes | time | u32 MessageId | FontStyle | elements; other types: elements only (vibration: 4 bytes on the first shake).
        /// </summary>
        private static byte[] IM(uint from, uint to, ushort type, Tuple<ushort, DateTime> stamp, byte total, byte index, bool auto, uint id, byte[] font, byte[] elements)
        {
            ByteBuffer b = new ByteBuffer().Write((ushort)0).Write((ushort)0).Write(from).Write(to).Write(new byte[16]).Write(type)
                .Write(stamp.Item1).Write(stamp.Item2).Write((ushort)0);
            if (type == 0x0B)
                b.Write(0u).Write(total).Write(index).Write((ushort)0).Write((byte)(auto ? 2 : 0)).Write(new byte[8]).Write(stamp.Item2).Write(id).Write(font);
            return b.Write(elements).ToArray();
        }

        /// <summary>Text as message elements (01 | u16 n+3 | 01 | u16 n | UTF-8), in fragments of at most 699 bytes as the client cuts its own.</summary>
        private static List<byte[]> Fragments(string text)
        {
            List<byte[]> fragments = new List<byte[]>();
            List<byte> part = new List<byte>();
            foreach (char c in text)
            {
                byte[] b = Utf8(c.ToString());
                if (part.Count + b.Length > 693) { fragments.Add(TextElement(part.ToArray())); part.Clear(); }
                part.AddRange(b);
            }
            fragments.Add(TextElement(part.ToArray()));
            return fragments;
        }

        private static byte[] TextElement(byte[] text) =>
            new ByteBuffer().Write((byte)1).Write((ushort)(text.Length + 3)).Write((byte)1).WriteToken(text).ToArray();

        #endregion

        #region 好友消息

        /// <summary>
        /// 0x00CD (u32 Receive | u16 MsgType | u8 TotalFragments | u8 FragmentSequence | u32 MessageId | token FontStyle | token
        /// MessageBytes): u8 ReplyCode 0; the receiver gets 0x00CE (u32 Sender | u16 0x00A6 | IM), the elements as sent.
        /// </summary>
        [Handles(0x00CD)]
        private byte[] FriendMessage(Request r)
        {
            uint to = r.Body.ReadUInt32();
            ushort type = r.Body.ReadUInt16();
            byte total = r.Body.ReadByte(), index = r.Body.ReadByte();
            uint id = r.Body.ReadUInt32();
            byte[] font = r.Body.ReadToken(), elements = r.Body.ReadToken();
            Deliver(to, 0x00CE, new ByteBuffer().Write(r.QQ).Write((ushort)0x00A6)
                .Write(IM(r.QQ, to, type, Stamp(r.QQ + ":" + id, index == 0), total, index, false, id, font, elements)).ToArray());
            return new byte[] { 0 };
        }

        /// <summary>A friend that is not connected says text (an automatic reply when auto is set).</summary>
        public void SayToFriend(uint from, uint to, string text, bool auto = false)
        {
            lock (State)
            {
                List<byte[]> fragments = Fragments(text);
                uint id = ++messageIds;
                Tuple<ushort, DateTime> stamp = Stamp(from + ":" + id, true);
                for (int i = 0; i < fragments.Count; i++)
                    Deliver(to, 0x00CE, new ByteBuffer().Write(from).Write((ushort)0x00A6)
                        .Write(IM(from, to, 0x0B, stamp, (byte)fragments.Count, (byte)i, auto, id, Font, fragments[i])).ToArray());
            }
        }

        /// <summary>A friend that is not connected shakes the window (0x00CE, MsgType 0xAF).</summary>
        public void Vibrate(uint from, uint to)
        {
            lock (State) Deliver(to, 0x00CE, new ByteBuffer().Write(from).Write((ushort)0x00A6)
                .Write(IM(from, to, 0xAF, Stamp(from + ":shake", true), 1, 0, false, 0, Font, new byte[4])).ToArray());
        }

        #endregion

        #region 群消息

        /// <summary>
        /// 0x0002 sub 2A (u32 ClusterId | u16 len | message = 00 01 | u8 TotalFragments | u8 FragmentSequence | 14 bytes | time |
        /// u32 MessageId | FontStyle | elements): 2A | ReplyCode | u32 ClusterId | u16 len | protobuf {1 Sequence, 2 retCode, 3
        /// ExternalId}; the group's other online members get the message (InGroup).
        /// </summary>
        [ClusterSub(0x2A)]
        private byte[] GroupMessage(Request r)
        {
            Group g = State.GroupById(r.Body.ReadUInt32());
            byte[] message = r.Body.ReadBytes(r.Body.ReadUInt16());
            if (g == null || g.Members.All(m => m.QQ != r.QQ)) return new byte[] { 0x2A, 1 };
            byte[] pb = Pb.Join(Pb.Field(1, InGroup(g, r.QQ, message)), Pb.Field(2, 0), Pb.Field(3, g.ExternalId));
            return new ByteBuffer().Write((byte)0x2A).Write((byte)0).Write(g.ClusterId).Write((ushort)pb.Length).Write(pb).ToArray();
        }

        /// <summary>
        /// Gives the message the group's next Sequence, keeps it for a recall, and pushes 0x0017 kind 0x0052 (u16 0 | token | u32
        /// ClusterId | u32 Sender | u32 Sequence | u16 len | message) to the group's other online members.
        /// </summary>
        private uint InGroup(Group g, uint sender, byte[] message)
        {
            ByteBuffer m = new ByteBuffer(message) { Position = 18 };
            Said said = new Said { Sequence = ++g.Sequence, Sender = sender, Time = m.ReadUInt32(), MessageId = m.ReadUInt32() };
            g.Said.Add(said);
            byte[] body = new ByteBuffer().Write((ushort)0).WriteToken(new byte[0]).Write(g.ClusterId).Write(sender).Write(said.Sequence)
                .Write((ushort)message.Length).Write(message).ToArray();
            foreach (Member member in g.Members.Where(x => x.QQ != sender)) Deliver17(member.QQ, g.ClusterId, 0x0052, body);
            return said.Sequence;
        }

        /// <summary>00 01 | u8 TotalFragments | u8 FragmentSequence | 00×6 'M' 'S' 'G' 00×5 | time | u32 MessageId | FontStyle | elements.</summary>
        private static byte[] Message(byte total, byte index, DateTime time, uint id, byte[] elements) =>
            new ByteBuffer().Write(new byte[] { 0, 1, total, index, 0, 0, 0, 0, 0, 0, 0x4D, 0x53, 0x47, 0, 0, 0, 0, 0 })
                .Write(time).Write(id).Write(Font).Write(elements).ToArray();

        /// <summary>A member that is not connected says text in a group; false when there is no such group or member.</summary>
        public bool SayInGroup(uint externalId, uint qq, string text)
        {
            lock (State)
            {
                Group g = State.Group(externalId);
                if (g == null || g.Members.All(m => m.QQ != qq)) return false;
                List<byte[]> fragments = Fragments(text);
                uint id = ++messageIds;
                DateTime time = DateTime.Now;
                for (int i = 0; i < fragments.Count; i++) InGroup(g, qq, Message((byte)fragments.Count, (byte)i, time, id, fragments[i]));
                return true;
            }
        }

        /// <summary>
        /// A member that is not connected sends a red packet into a group (id = ExternalId) or a discussion group (id = its
        /// ClusterId): element 19 | u16 n+3 | 01 | token(protobuf {5 {1 {1 QQ, 3 {14 "listid=" Id, 15 memo}, 17 {2 authkey, 3 key1},
        /// 18 key2}}}).
        /// </summary>
        public bool RedBag(uint id, uint qq, string memo)
        {
            lock (State)
            {
                uint n = ++messageIds;
                byte[] pb = Pb.Field(5, Pb.Field(1, Pb.Join(Pb.Field(1, qq), Pb.Field(3, Pb.Join(Pb.Field(14, Utf8("listid=" + n)), Pb.Field(15, Utf8(memo)))),
                    Pb.Field(17, Pb.Join(Pb.Field(2, Utf8("authkey" + n)), Pb.Field(3, Utf8("key" + n)))), Pb.Field(18, Utf8("key2" + n)))));
                byte[] message = Message(1, 0, DateTime.Now, n, new ByteBuffer().Write((byte)0x19).Write((ushort)(pb.Length + 3)).Write((byte)1).WriteToken(pb).ToArray());
                Group g = State.Group(id);
                Subject s = State.Subject(id);
                if (g != null && g.Members.Any(m => m.QQ == qq)) InGroup(g, qq, message);
                else if (s != null && s.Members.Contains(qq)) InSubject(s, qq, message);
                else return false;
                return true;
            }
        }

        /// <summary>
        /// 0x03F7 (u32 len | u32 len | 08 01 12 03 98 01 00 | protobuf {3 ExternalId, 4 {1 Sequence, 2 MessageId}}): token(UTF-8
        /// ret); a recall by the sender, an administrator or the creator pushes 0x0017 kind 0x02DC (u16 0 | token | u32 ExternalId |
        /// u8 0x11 | token(protobuf {4 ExternalId, 11 {1 sender, 3 {2 Time, 3 MessageId}}})) to the group's other online members.
        /// </summary>
        [Handles(0x03F7)]
        private byte[] Recall(Request r)
        {
            uint headLength = r.Body.ReadUInt32(), length = r.Body.ReadUInt32();
            r.Body.ReadBytes(headLength);
            var request = Pb.Read(r.Body.ReadBytes(length));
            var info = Pb.Read(request.B(4));
            Group g = State.Group((uint)request.U(3));
            Said said = g?.Said.FirstOrDefault(s => s.Sequence == info.U(1) && s.MessageId == info.U(2));
            string ret;
            if (said == null) ret = "消息不存在";
            else if (said.Sender != r.QQ && g.Creator != r.QQ && g.Members.All(m => m.QQ != r.QQ || (m.Role & 1) == 0)) ret = "没有权限";
            else
            {
                g.Said.RemoveAll(s => s.MessageId == said.MessageId && s.Sender == said.Sender);
                byte[] pb = Pb.Join(Pb.Field(4, g.ExternalId), Pb.Field(11, Pb.Join(Pb.Field(1, said.Sender), Pb.Field(3, Pb.Join(Pb.Field(2, said.Time), Pb.Field(3, said.MessageId))))));
                byte[] body = new ByteBuffer().Write((ushort)0).WriteToken(new byte[0]).Write(g.ExternalId).Write((byte)0x11).WriteToken(pb).ToArray();
                foreach (Member m in g.Members.Where(m => m.QQ != r.QQ)) Deliver17(m.QQ, g.ClusterId, 0x02DC, body);
                ret = "撤回成功";
            }
            return new ByteBuffer().WriteToken(Utf8(ret)).ToArray();
        }

        /// <summary>
        /// 0x0388 voice (u32 len | u32 len | protobuf head | protobuf {2 subcmd 3, 5 {1 group_code, 2 src_uin, 4 file_md5, 5
        /// file_size}}): u32 0 | u32 len | protobuf {2 subcmd, 5 {5 up_ip 127.0.0.1, 6 up_port 80, 7 up_ukey, 8 fileid}}; the upload
        /// to that address lands in "grouptalk/{HEX md5}". Subcmd 1 is an image (GroupImageUpload).
        /// </summary>
        [Handles(0x0388)]
        private byte[] GroupUpload(Request r)
        {
            uint headLength = r.Body.ReadUInt32(), length = r.Body.ReadUInt32();
            r.Body.ReadBytes(headLength);
            var request = Pb.Read(r.Body.ReadBytes(length));
            if (request.U(2) == 1) return GroupImageUpload(r, Pb.Read(request.B(3)));
            var ptt = Pb.Read(request.B(5));
            if (request.U(2) != 3 || State.Group((uint)ptt.U(1)) == null) return null;
            byte[] ukey = Utf8("ukey" + Hex(ptt.B(4)));
            State.Uploads[Hex(ukey)] = new Upload { Target = "grouptalk/" + Hex(ptt.B(4)), Md5 = ptt.B(4) };
            byte[] rsp = Pb.Join(Pb.Field(2, 3), Pb.Field(5, Pb.Join(Pb.Field(5, 0x0100007F), Pb.Field(6, 80),
                Pb.Field(7, ukey), Pb.Field(8, ++messageIds))));
            return new ByteBuffer().Write(0u).Write((uint)rsp.Length).Write(rsp).ToArray();
        }

        /// <summary>
        /// 0x0388 image (as voice, protobuf {2 subcmd 1, 3 {1 group_code, 2 src_uin, 4 file_md5, 5 file_size}}): u32 0 | u32 len | protobuf {2
        /// subcmd 1, 3 {6 up_ip 127.0.0.1, 7 up_port 80, 8 up_ukey, 9 fileid}}, or 3 {4 file_exit 1, 9 fileid} once the image is here; the
        /// upload to that address (ImageUpload) lands in "image/{resid}".
        /// </summary>
        private byte[] GroupImageUpload(Request r, ILookup<int, object> img)
        {
            if (State.Group((uint)img.U(1)) == null) return null;
            string resid = string.Format("/{0}-{1}-{2}", r.QQ, img.U(1), Hex(img.B(4)));
            byte[] ukey = Utf8("ukey" + resid), rsp = Pb.Field(9, ++messageIds);
            if (State.Files.ContainsKey("image/" + resid)) rsp = Pb.Join(Pb.Field(4, 1), rsp);
            else
            {
                uploads[Hex(ukey)] = resid;
                rsp = Pb.Join(Pb.Field(6, 0x0100007F), Pb.Field(7, 80), Pb.Field(8, ukey), rsp);
            }
            rsp = Pb.Join(Pb.Field(2, 1), Pb.Field(3, rsp));
            return new ByteBuffer().Write(0u).Write((uint)rsp.Length).Write(rsp).ToArray();
        }

        #endregion

        #region 讨论组消息

        /// <summary>
        /// 0x0002 sub 3B (01 | u32 0 | u32 ClusterId | u16 len | message as sub 2A's): 3B | ReplyCode | 00 | u32 ExternalId (=
        /// ClusterId) | u32 ClusterId; the discussion group's other online members get it (InSubject).
        /// </summary>
        [ClusterSub(0x3B)]
        private byte[] SubjectMessage(Request r)
        {
            r.Body.ReadBytes(5);
            Subject s = State.Subject(r.Body.ReadUInt32());
            byte[] message = r.Body.ReadBytes(r.Body.ReadUInt16());
            if (s == null || !s.Members.Contains(r.QQ)) return new byte[] { 0x3B, 1 };
            InSubject(s, r.QQ, message);
            return new ByteBuffer().Write((byte)0x3B).Write((byte)0).Write((byte)0).Write(s.ClusterId).Write(s.ClusterId).ToArray();
        }

        /// <summary>0x0017 kind 0x0053 (header Sender = ClusterId; u16 0 | token | u32 ClusterId | u32 Sender | u32 Sequence | u16 len | message) to the other online members.</summary>
        private void InSubject(Subject s, uint sender, byte[] message)
        {
            byte[] body = new ByteBuffer().Write((ushort)0).WriteToken(new byte[0]).Write(s.ClusterId).Write(sender).Write(++s.Sequence)
                .Write((ushort)message.Length).Write(message).ToArray();
            foreach (uint m in s.Members.Where(m => m != sender)) Deliver17(m, s.ClusterId, 0x0053, body);
        }

        #endregion

        #region 临时会话

        /// <summary>The token 0x00AE hands out to an account for a type and a QQ.</summary>
        private static byte[] TokenAE(uint qq, ushort type, uint to) => Utf8(string.Format("ae{0:X4}:{1}:{2}", type, qq, to));

        /// <summary>The token of a temporary session (clusterId 0: not through a group).</summary>
        private static byte[] SessionToken(uint qq, uint to, uint clusterId) => Utf8(string.Format("session:{0}:{1}:{2}", qq, to, clusterId));

        /// <summary>
        /// TempSession: token(Token) | token(u16 0 | u16 TokenType | u16 0 | time | u32 LiveTime | u32 Sender | u32 Receive | u32 0 |
        /// time | TokenType 0x200: u32 ClusterId | u32 ExternalId; 0x1C9: u32 0 | time).
        /// </summary>
        private static byte[] TempSession(uint qq, uint to, Group g)
        {
            ByteBuffer b = new ByteBuffer().Write((ushort)0).Write((ushort)(g != null ? 0x200 : 0x1C9)).Write((ushort)0).Write(DateTime.Now)
                .Write(86400u).Write(qq).Write(to).Write(0u).Write(DateTime.Now);
            if (g != null) b.Write(g.ClusterId).Write(g.ExternalId);
            else b.Write(0u).Write(DateTime.Now);
            return new ByteBuffer().WriteToken(SessionToken(qq, to, g?.ClusterId ?? 0)).WriteToken(b.ToArray()).ToArray();
        }

        /// <summary>0x00AE (u16 Type | u32 QQ | token Code | token QQSession): u16 Type | u8 ReplyCode 0 | token Token; type 2 (joining a group) as Token2 answers.</summary>
        [Handles(0x00AE)]
        private byte[] Token(Request r)
        {
            ushort type = r.Body.ReadUInt16();
            uint qq = r.Body.ReadUInt32();
            if (type == 2)
                return Token2(r, qq, Encoding.UTF8.GetString(r.Body.ReadToken()), Encoding.UTF8.GetString(r.Body.ReadToken()));
            return new ByteBuffer().Write(type).Write((byte)0).WriteToken(TokenAE(r.QQ, type, qq)).ToArray();
        }

        /// <summary>0x0002 sub 73 (u32 ClusterId | u32 Receive): 73 | ReplyCode | TempSession (0x200) when both are members.</summary>
        [ClusterSub(0x73)]
        private byte[] GroupTempSession(Request r)
        {
            Group g = State.GroupById(r.Body.ReadUInt32());
            uint to = r.Body.ReadUInt32();
            if (g == null || g.Members.All(m => m.QQ != r.QQ) || g.Members.All(m => m.QQ != to)) return new byte[] { 0x73, 1 };
            return new ByteBuffer().Write((byte)0x73).Write((byte)0).Write(TempSession(r.QQ, to, g)).ToArray();
        }

        /// <summary>The web chat link page, which carries the sigT for a temporary session with uin: "sigT=" hex("sigT" uin).</summary>
        [Serves("wpa.qq.com/msgrd")]
        private WebReply ChatLink(WebRequestData r)
        {
            uint qq;
            if (!uint.TryParse(r.Query["uin"], out qq) || State.Account(qq) == null) return WebReply.Text("<html></html>");
            return WebReply.Text(string.Format("<html><a href=\"tencent://message/?uin={0}&amp;sigT={1}\"></a></html>", qq, Hex(Utf8("sigT" + qq))));
        }

        /// <summary>0x00E0 (token UTF-8 sigT): u8 ReplyCode | token(UTF-8 Message) | ReplyCode 0: TempSession (0x1C9) with the QQ the sigT names.</summary>
        [Handles(0x00E0)]
        private byte[] TempSession(Request r)
        {
            string sigT = Encoding.UTF8.GetString(r.Body.ReadToken());
            string named = sigT.Length % 2 == 0 && sigT.All(Uri.IsHexDigit)
                ? Encoding.UTF8.GetString(Enumerable.Range(0, sigT.Length / 2).Select(i => Convert.ToByte(sigT.Substring(i * 2, 2), 16)).ToArray()) : "";
            uint to;
            if (!named.StartsWith("sigT") || !uint.TryParse(named.Substring(4), out to))
                return new ByteBuffer().Write((byte)1).WriteToken(Utf8("sigT无效")).ToArray();
            return new ByteBuffer().Write((byte)0).WriteToken(new byte[0]).Write(TempSession(r.QQ, to, null)).ToArray();
        }

        /// <summary>
        /// 0x00E2 (u32 Receive | u32 ExternalId | u16 MsgType | token Token | token TokenAE | u8 TotalFragments | u8
        /// FragmentSequence | token FontStyle | token MessageBytes): u8 ReplyCode; with the session and 0x00AE tokens this server
        /// gave, the receiver gets 0x00CE (u32 Sender | u16 0x008D | TempSession | IM).
        /// </summary>
        [Handles(0x00E2)]
        private byte[] TempMessage(Request r)
        {
            uint to = r.Body.ReadUInt32(), externalId = r.Body.ReadUInt32();
            ushort type = r.Body.ReadUInt16();
            byte[] token = r.Body.ReadToken(), tokenAE = r.Body.ReadToken();
            byte total = r.Body.ReadByte(), index = r.Body.ReadByte();
            byte[] font = r.Body.ReadToken(), elements = r.Body.ReadToken();
            Group g = externalId != 0 ? State.Group(externalId) : null;
            if ((externalId != 0 && g == null) || !token.SequenceEqual(SessionToken(r.QQ, to, g?.ClusterId ?? 0))
                || !tokenAE.SequenceEqual(TokenAE(r.QQ, (ushort)(g != null ? 0x4200 : 0x41C9), to)))
                return new byte[] { 1 };
            Tuple<ushort, DateTime> stamp = Stamp(r.QQ + ":" + to, index == 0);
            Deliver(to, 0x00CE, new ByteBuffer().Write(r.QQ).Write((ushort)0x008D).Write(TempSession(r.QQ, to, g))
                .Write(IM(r.QQ, to, type, stamp, total, index, false, stamp.Item1, font, elements)).ToArray());
            return new byte[] { 0 };
        }

        #endregion

        #region 图片

        /// <summary>
        /// 0x0352 upload (protobuf {1 subcmd 1 (sub 2: FriendImageUrls), 2 {1 src_uin, 2 dst_uin, 4 file_md5, 5 file_size, 6 file_name}}): protobuf {1
        /// subcmd, 2 {5 file_exit, 7 up_ip 127.0.0.1, 8 up_port 80, 9 up_ukey, 10 up_resid}}; no ukey once the image is here.
        /// </summary>
        [Handles(0x0352)]
        private byte[] FriendImage(Request r)
        {
            byte[] body = r.Body.ReadBytes(r.Body.Remaining);
            var request = Pb.Read(body);
            if (request.U(1) == 2) return FriendImageUrls(r, body);
            if (request.U(1) != 1) return null;
            var up = Pb.Read(request.B(2));
            string resid = string.Format("/{0}-{1}-{2}", r.QQ, up.U(2), Hex(up.B(4)));
            byte[] rsp;
            if (State.Files.ContainsKey("image/" + resid)) rsp = Pb.Join(Pb.Field(5, 1), Pb.Field(10, Utf8(resid)));
            else
            {
                byte[] ukey = Utf8("ukey" + resid);
                uploads[Hex(ukey)] = resid;
                rsp = Pb.Join(Pb.Field(7, 0x0100007F), Pb.Field(8, 80), Pb.Field(9, ukey), Pb.Field(10, Utf8(resid)));
            }
            return Pb.Join(Pb.Field(1, 1), Pb.Field(2, rsp));
        }

        /// <summary>The image upload POST http://127.0.0.1/cgi-bin/httpconn?htcmd=0x6ff0070 (0x6ff0071 a group's)&amp;ukey=…: the body is the image.</summary>
        private WebReply ImageUpload(WebRequestData r)
        {
            string resid;
            if (!uploads.TryGetValue(r.Query["ukey"] ?? "", out resid)) return new WebReply { Status = 400 };
            State.Files["image/" + resid] = r.Body;
            return new WebReply();
        }

        private static string Hex(byte[] b) => string.Concat(b.Select(x => x.ToString("X2")));

        #endregion
    }

    /// <summary>Protobuf wire format as far as these layouts need it: varint (0) and length-delimited (2) fields.</summary>
    internal static class Pb
    {
        public static byte[] Field(int tag, ulong value) => Join(Varint((ulong)tag << 3), Varint(value));
        public static byte[] Field(int tag, byte[] value) => Join(Varint((ulong)tag << 3 | 2), Varint((ulong)value.Length), value);
        public static byte[] Join(params byte[][] parts) => parts.SelectMany(p => p).ToArray();

        private static byte[] Varint(ulong v)
        {
            List<byte> b = new List<byte>();
            for (; v >= 0x80; v >>= 7) b.Add((byte)(v | 0x80));
            b.Add((byte)v);
            return b.ToArray();
        }

        /// <summary>The fields by tag: varints as ulong, length-delimited as byte[]; fixed-size fields are skipped.</summary>
        public static ILookup<int, object> Read(byte[] data)
        {
            List<KeyValuePair<int, object>> fields = new List<KeyValuePair<int, object>>();
            int i = 0;
            Func<ulong> varint = () => { ulong v = 0; for (int shift = 0; ; shift += 7) { byte b = data[i++]; v |= (ulong)(b & 0x7F) << shift; if (b < 0x80) return v; } };
            while (i < data.Length)
            {
                ulong key = varint();
                switch (key & 7)
                {
                    case 0: fields.Add(new KeyValuePair<int, object>((int)(key >> 3), varint())); break;
                    case 2: int n = (int)varint(); fields.Add(new KeyValuePair<int, object>((int)(key >> 3), data.Skip(i).Take(n).ToArray())); i += n; break;
                    case 1: i += 8; break;
                    case 5: i += 4; break;
                }
            }
            return fields.ToLookup(f => f.Key, f => f.Value);
        }

        public static ulong U(this ILookup<int, object> fields, int tag) => fields[tag].OfType<ulong>().FirstOrDefault();
        public static byte[] B(this ILookup<int, object> fields, int tag) => fields[tag].OfType<byte[]>().FirstOrDefault() ?? new byte[0];
    }
}
