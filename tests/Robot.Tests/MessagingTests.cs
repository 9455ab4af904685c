/*
 * Sends and receives friend, group, temporary and discussion-group messages, voice and images
 * across several QQClient instances logged in to one StandIn server. Tests act through a client or
 * inject traffic with standIn.Server methods, then wait with StandIn.Until for events raised on
 * receiving threads, which handlers store under lock. Plain text arrives followed by Notice, so
 * text checks are regexes ending in it, while XML cards arrive as sent. A few tests build packets
 * by hand and inspect their bytes. Others check client limits: settings that refuse sending,
 * fragment buffers, and duplicate pushes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Robot.Framework;
using Robot.Framework.Entities;
using Robot.Framework.Packets;
using Robot.Framework.SDK;
using Robot.Framework.Utils;
using Xunit;

namespace Robot.Tests
{
    public class MessagingTests
    {
        /// <summary>The trial notice TallenorAd appends to plain text while the licence is unset.</summary>
        private static readonly string Notice = @"\n【\[face\d+\]" + Regex.Escape(SoftOEM.Instance.SoftName) + @"试用版，购买后去除本消息\[face\d+\]】$";

        /// <summary>Logs in and waits for the account's groups.</summary>
        private static QQClient Ready(StandIn standIn, uint qq)
        {
            // The group count comes from the server. The wait counts only cached groups with a
            // nonzero ExternalId, and ToList takes a snapshot because the list is filled
            // concurrently.
            QQClient c = standIn.Login(qq);
            int groups = standIn.Server.State.Groups.Count(g => g.Members.Any(m => m.QQ == qq));
            StandIn.Until(() => c.User.Clusters.ToList().Count(g => g.ExternalId != 0) == groups);
            return c;
        }

        [Fact]
        public void FriendMessagesReachTheFriend()
        {
            using (var standIn = new StandIn())
            {
                QQClient alice = standIn.Login(10001), bob = standIn.Login(10002);
                var got = new List<ReceiveNormalIMQQEventArgs>();
                ReceiveVibrationQQEventArgs shake = null;
                bob.ReceiveNormalIM += (s, e) => { lock (got) got.Add(e); };
                bob.ReceiveVibration += (s, e) => shake = e;
                // Font name, size and colour are all checked on the receiving side. The colour is
                // compared by its ARGB value.
                var font = new Robot.Framework.Entities.FontStyle { FontName = "黑体", FontSize = 12, Color = Color.FromArgb(1, 2, 3) };
                // The text mixes a face tag, a hex emoji tag and 300 CJK characters, and the
                // receiver must get it back exactly.
                string text = "hi[face14][0xF09F98A5]" + new string('长', 300), xml = "<?xml version=\"1.0\"?><msg serviceID=\"1\"><item/></msg>";
                // AdminQQs tells SendAdminQQMessage whom to send to. It formats "alert {0}" with 1
                // and sends the result to 10002.
                alice.Config.AdminQQs = new List<uint> { 10002 };

                Assert.Equal("操作成功", alice.SendMessage(10002, text, font));
                alice.SendAdminQQMessage("alert {0}", 1);
                alice.SendMessage(10002, xml);
                // The server injects an auto reply and a vibration from 10004. The vibration event
                // carries 10004 with First true.
                standIn.Server.SayToFriend(10004, 10002, "away", auto: true);
                standIn.Server.Vibrate(10004, 10002);

                // Pushes are handled in parallel, so they may be raised in any order.
                Func<string, ReceiveNormalIMQQEventArgs> find = p => { lock (got) return got.FirstOrDefault(e => Regex.IsMatch(e.Message, p)); };
                StandIn.Until(() => shake != null && find("^hi") != null && find("^alert") != null && find("^<") != null);
                var first = find("^hi");
                Assert.Matches("^" + Regex.Escape(text) + Notice, first.Message);
                Assert.Equal(("黑体", 12, font.Color.ToArgb()), (first.FontStyle.FontName, (int)first.FontStyle.FontSize, first.FontStyle.Color.ToArgb()));
                Assert.Matches("^alert 1" + Notice, find("^alert").Message);
                Assert.Equal(xml, find("^<").Message);
                // Every message collected must come from alice.
                lock (got) Assert.All(got, e => Assert.Equal(10001u, e.QQ));
                Assert.Equal((10004u, true), (shake.QQ, shake.First));
            }
        }

        /// <summary>A forwarded-messages card whose content no HttpConn server gives arrives as its XML text.</summary>
        [Fact]
        public void AForwardedCardThatCantBeFetchedArrivesAsItsText()
        {
            using (var standIn = new StandIn())
            {
                QQClient alice = standIn.Login(10001), bob = standIn.Login(10002);
                string got = null, card = "<?xml version=\"1.0\"?><msg serviceID=\"35\" action=\"viewMultiMsg\" m_resid=\"r1\"><item/></msg>";
                bob.ReceiveNormalIM += (s, e) => got = e.Message;
                // The test waits until the client holds its skey, so the card is received with
                // login's key fetch done.
                StandIn.Until(() => bob.User.Cookie0x1d.ContainsKey("skey"));

                Assert.Equal("操作成功", alice.SendMessage(10002, card));
                StandIn.Until(() => got != null);
                Assert.Equal(card, got);
            }
        }

        [Fact]
        public void GroupMessagesReachMembersAndAreRecalled()
        {
            using (var standIn = new StandIn())
            {
                QQClient alice = Ready(standIn, 10001), bob = Ready(standIn, 10002);
                ReceiveClusterIMQQEventArgs seen = null, got = null;
                RecallEventArgs recalled = null;
                RedBagEventArgs red = null;
                alice.ReceiveClusterIM += (s, e) => seen = e;
                bob.ReceiveClusterIM += (s, e) => got = e;
                bob.RecallEvent += (s, e) => recalled = e;
                bob.RedBagEvent += (s, e) => red = e;
                // 1500 consecutive characters from U+4E00 make a long group message that must
                // arrive intact.
                string text = string.Concat(Enumerable.Range(0x4E00, 1500).Select(c => (char)c));

                Assert.True(standIn.Server.SayInGroup(200001, 10004, text));
                StandIn.Until(() => seen != null && got != null);
                Assert.Equal((200001u, 10004u, text), (got.Cluster.ExternalId, got.ClusterMember.QQ, got.ClusterIM.Message));
                // Sender-side and receiver events share the MessageId, and the sequence is one the
                // server recorded.
                Assert.Equal(seen.MessageId, got.MessageId);
                Assert.Contains(got.ClusterIM.Sequence, standIn.Server.State.Group(200001).Said.Select(m => m.Sequence));
                Assert.Contains(got, bob.ClusterIMCache);

                // The recall uses the sequence and id alice saw. Bob's recall event carries the
                // original message, which is then removed from his ClusterIMCache.
                Assert.Equal("撤回成功", alice.Recall(200001, seen.ClusterIM.Sequence, seen.MessageId));
                StandIn.Until(() => recalled != null);
                Assert.Equal((10004u, text, got.MessageId), (recalled.ClusterIM.ClusterMember.QQ, recalled.ClusterIM.ClusterIM.Message, recalled.ClusterIM.MessageId));
                Assert.DoesNotContain(recalled.ClusterIM, bob.ClusterIMCache);

                standIn.Server.RedBag(200001, 10004, "恭喜发财");
                StandIn.Until(() => red != null);
                // A group red packet has type 1, against type 2 for a discussion group below.
                Assert.Equal((1, 200001u, 10004u, "恭喜发财"), (red.RedBagType, red.ExternalId, red.QQ, red.Memo));
            }
        }

        [Theory]
        [InlineData(200001u)]
        [InlineData(0u)]
        public void TempMessagesReachTheReceiver(uint externalId)
        {
            using (var standIn = new StandIn().Web())
            {
                QQClient alice = Ready(standIn, 10001), dave = Ready(standIn, 10004);
                ReceiveTempIMQQEventArgs got = null;
                dave.ReceiveTempIM += (s, e) => got = e;
                string text = new string('临', 300);

                Assert.Equal("操作成功", alice.SendTempMessage(externalId, 10004, text));
                StandIn.Until(() => got != null);
                // ExternalId comes through as sent, including 0 when no group is named.
                Assert.Equal((externalId, 10001u), (got.ExternalId, got.QQ));
                Assert.Matches("^" + text + Notice, got.Message);
            }
        }

        [Fact]
        public void SubjectMessagesReachTheOtherMembers()
        {
            using (var standIn = new StandIn())
            {
                QQClient alice = standIn.Login(10001), bob = standIn.Login(10002), carol = standIn.Login(10003);
                var got = new List<ReceiveSubjectIMQQEventArgs>();
                RedBagEventArgs red = null;
                bob.ReceiveSubjectIM += (s, e) => { lock (got) got.Add(e); };
                carol.ReceiveSubjectIM += (s, e) => { lock (got) got.Add(e); };
                bob.RedBagEvent += (s, e) => red = e;

                Assert.Equal("发送成功", alice.SendSubjectMessage(700001, "hello"));
                // The targeted form replaces [QQ] with 10002. It still reaches both other members,
                // so four messages arrive in all.
                Assert.Equal("发送成功", alice.SendSubjectMessage(700001, 10002, "hi [QQ]"));
                StandIn.Until(() => got.Count == 4);
                Assert.All(got, e => Assert.Equal((700001u, 10001u), (e.ClusterId, e.QQ)));
                Assert.Equal(2, got.Count(e => Regex.IsMatch(e.Message, "^hello" + Notice)));
                Assert.Equal(2, got.Count(e => Regex.IsMatch(e.Message, "^hi 10002" + Notice)));

                standIn.Server.RedBag(700001, 10003, "红包");
                StandIn.Until(() => red != null);
                Assert.Equal((2, 700001u, 10003u, "红包"), (red.RedBagType, red.ExternalId, red.QQ, red.Memo));
            }
        }

        /// <summary>A group voice is uploaded, reaches the other members as [声音=…/], and they download the same bytes.</summary>
        [Fact]
        public void GroupVoiceReachesTheOtherMembers()
        {
            using (var standIn = new StandIn().Web())
            {
                QQClient alice = Ready(standIn, 10001), bob = Ready(standIn, 10002);
                var got = new List<ReceiveClusterIMQQEventArgs>();
                bob.ReceiveClusterIM += (s, e) => { lock (got) got.Add(e); };
                // A fresh directory per run keeps the file name fixed while avoiding clashes.
                string voice = Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName, "v.amr");
                // A random Guid tail makes the file's bytes unique, so the download check cannot
                // match an older file.
                File.WriteAllBytes(voice, Enumerable.Range(0, 100).Select(i => (byte)i).Concat(Guid.NewGuid().ToByteArray()).ToArray());
                Cluster cluster = alice.User.Clusters.Single(c => c.ExternalId == 200001);

                // An empty path is refused before the file check, and a path with no file is
                // refused as invalid.
                Assert.Equal("禁止发送空消息", alice.SendClusterAudio(cluster, ""));
                Assert.Equal("无效的声音文件", alice.SendClusterAudio(cluster, voice + ".none"));
                Assert.Equal("发送成功", alice.SendClusterAudio(cluster, voice));
                // The test waits for both the message and the server having stored the upload
                // under "grouptalk/".
                StandIn.Until(() => got.Count == 1 && standIn.Server.State.Files.Keys.Any(k => k.StartsWith("grouptalk/")));
                Assert.Equal((200001u, 10001u), (got[0].Cluster.ExternalId, got[0].ClusterMember.QQ));
                Assert.Single(standIn.Server.State.Group(200001).Said);
                string name = Regex.Match(got[0].ClusterIM.Message, @"^\[声音=(.+)/\]$").Groups[1].Value;
                // DownloadClusterAudios returns 1 for the single tag. It writes under
                // Util.MapPath("Audio") with the name taken from the tag.
                Assert.Equal(1, bob.DownloadClusterAudios(200001, got[0].ClusterIM.Message));
                Assert.Equal(File.ReadAllBytes(voice), File.ReadAllBytes(Path.Combine(Util.MapPath("Audio"), name)));
                Directory.Delete(Path.GetDirectoryName(voice), true);
            }
        }

        /// <summary>A long group message reaches the group; its card (element 20, zlib) reads as an XML document, as bytes.</summary>
        [Fact]
        public void LongGroupMessageCardIsWellFormed()
        {
            using (var standIn = new StandIn())
            {
                QQClient alice = Ready(standIn, 10001);
                var packet = new GroupMessageOutPacket(alice) { ClusterId = 900001, MsgType = NormalIMType.LONGMSG, long_text_resid = Encoding.UTF8.GetBytes("res1") };

                // connect.Send does not wait for a reply, so the test polls the server's record of
                // the message.
                alice.connect.Send(packet);
                StandIn.Until(() => standIn.Server.State.Group(200001).Said.Count == 1);
                byte[] body = packet.PutBody();
                // This finds the last offset holding tag 20 whose following big-endian 16-bit
                // length covers exactly the rest of the body.
                int at = Enumerable.Range(0, body.Length - 3).Last(i => body[i] == 20 && (body[i + 1] << 8 | body[i + 2]) == body.Length - i - 3);
                var card = new XmlDocument();
                // The zlib data starts 7 bytes past the tag. Its length is the big-endian value at
                // at+4 and at+5, less one.
                card.Load(new MemoryStream(Ionic.Zlib.ZlibStream.UncompressBuffer(body.Skip(at + 7).Take((body[at + 4] << 8 | body[at + 5]) - 1).ToArray())));
                Assert.Equal("res1", card.DocumentElement.GetAttribute("m_resid"));
            }
        }

        /// <summary>A group image (0x0388) of a type neither .jpg nor .png is uploaded, and each field of its element holds the length it gives.</summary>
        [Fact]
        public void GroupImageElementKeepsItsFields()
        {
            using (var standIn = new StandIn().Web())
            {
                QQClient alice = Ready(standIn, 10001);
                string gif = Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName, "p.gif");
                using (var bitmap = new Bitmap(2, 2)) bitmap.Save(gif, ImageFormat.Gif);
                // ReadFile must succeed before sending, and its result is asserted.
                var packet = new x0388OutPacket(alice) { SubCmd = 0x01, ExternalId = 200001, uri = gif };
                Assert.True(packet.ReadFile());

                ByteBuffer element = new ByteBuffer(((x0388InPacket)alice.Send(packet, 5000)).Element);
                Assert.Equal((byte)0x03, element.ReadByte());
                // Remaining is read before ReadUInt16 runs. The length field therefore counts the
                // bytes after itself.
                Assert.Equal(element.Remaining - 2, (uint)element.ReadUInt16());
                var fields = new List<byte>();
                // Each field is a tag byte followed by a token. At least 3 bytes must remain for
                // another field to be read.
                while (element.Remaining >= 3)
                {
                    fields.Add(element.ReadByte());
                    if (fields.Last() == 0x07) Assert.Equal(new byte[] { 0x43 }, element.ReadToken());
                    else element.ReadToken();
                }
                // The exact order of field tags is fixed, and no bytes may be left over.
                Assert.Equal(new byte[] { 0x02, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0A, 0x0B, 0x14, 0x15, 0x16, 0x18, 0x1C, 0xFF }, fields);
                Assert.Equal(0u, element.Remaining);
                Assert.Equal(File.ReadAllBytes(gif), standIn.Server.State.Files.Single(f => f.Key.StartsWith("image/")).Value);
                Directory.Delete(Path.GetDirectoryName(gif), true);
            }
        }

        [Fact]
        public void VideoElementSerializesAndReadsBack()
        {
            var elem = new global::im.msg.im_msg_body.Elem { video_file = new global::im.msg.im_msg_body.VideoFile { file_width = 640, file_height = 480, video_attr = 1 } };
            // The video fields must survive a protobuf round trip through Util.PBSerialize and
            // PBDeserialize.
            var back = Util.PBDeserialize<global::im.msg.im_msg_body.Elem>(Util.PBSerialize(elem)).video_file;
            Assert.Equal((640u, 480u, 1u), (back.file_width, back.file_height, back.video_attr));
        }

        [Theory]
        [InlineData("friend")]
        [InlineData("temp")]
        [InlineData("subject")]
        public void ImagesArriveAsImageElements(string kind)
        {
            using (var standIn = new StandIn().Web())
            {
                QQClient alice = Ready(standIn, 10001), bob = Ready(standIn, 10002);
                string got = null;
                bob.ReceiveNormalIM += (s, e) => got = e.Message;
                bob.ReceiveTempIM += (s, e) => got = e.Message;
                bob.ReceiveSubjectIM += (s, e) => got = e.Message;
                string png = Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName, "p.png");
                using (var bitmap = new Bitmap(2, 2)) bitmap.Save(png, ImageFormat.Png);
                string m = "see[图片=" + png + "/]";

                string result = kind == "friend" ? alice.SendMessage(10002, m) : kind == "temp" ? alice.SendTempMessage(200001, 10002, m) : alice.SendSubjectMessage(700001, m);
                StandIn.Until(() => got != null);
                // On arrival the image is renamed to a braced, upper-case GUID with a .png
                // extension. Single ensures only one upload was stored.
                Assert.Matches(@"^see\[图片=\{[0-9A-F-]{36}\}\.png/\]" + Notice, got);
                Assert.Equal(File.ReadAllBytes(png), standIn.Server.State.Files.Single(f => f.Key.StartsWith("image/")).Value);
                Directory.Delete(Path.GetDirectoryName(png), true);
            }
        }

        [Theory]
        [InlineData("friend", "SendQQMessage", "禁止发送QQ消息")]
        [InlineData("temp", "SendTempMessage", "禁止发送临时对话消息")]
        [InlineData("subject", "SendSubjectMessage", "禁止发送讨论组消息")]
        [InlineData("voice", "SendClusterMessage", "禁止发送群消息")]
        [InlineData("subject", "SleepTime", "当前设置为不发消息时间，如需发送消息，请进入机器人设置页修改“不发消息时间”")]
        [InlineData("friend", "StartSleep", "启动休眠3600秒")]
        public void SettingsRefuse(string kind, string setting, string refusal)
        {
            using (var standIn = new StandIn())
            {
                QQClient alice = standIn.Login(10001);
                // The current hour is listed as a no-send hour, so the send is refused at once.
                if (setting == "SleepTime") alice.Config.SleepTime = new List<int> { DateTime.Now.Hour };
                else if (setting == "StartSleep") alice.Config.StartSleep = 3600;
                else typeof(RobotConfig).GetProperty(setting).SetValue(alice.Config, false);

                // The voice case passes a bare Cluster and the text "x", which is not a file. The
                // setting's refusal therefore comes before any file check.
                Assert.Equal(refusal, kind == "friend" ? alice.SendMessage(10002, "x") : kind == "temp" ? alice.SendTempMessage(200001, 10002, "x")
                    : kind == "subject" ? alice.SendSubjectMessage(700001, "x") : alice.SendClusterAudio(new Cluster { ExternalId = 200001 }, "x"));
            }
        }

        /// <summary>Past 1000 buffered fragments the oldest half is dropped; a message's own fragments still join.</summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void FragmentBuffersDropTheirOldestHalf(bool group)
        {
            using (var standIn = new StandIn())
            {
                QQClient bob = Ready(standIn, 10002);
                string got = null;
                bob.ReceiveNormalIM += (s, e) => got = e.Message;
                bob.ReceiveClusterIM += (s, e) => got = e.ClusterIM.Message;
                // Prefilling 1000 entries, each claiming 2 fragments, means none of them ever
                // completes.
                bob.normalIMs.AddRange(Enumerable.Range(0, 1000).Select(i => new NormalIM(bob) { Number = (ushort)i, TotalFragments = 2 }));
                bob.clusterIMs.AddRange(Enumerable.Range(0, 1000).Select(i => new ClusterIM(bob) { Number = (uint)i, TotalFragments = 2 }));
                string text = new string('满', 300);

                if (group) standIn.Server.SayInGroup(200001, 10004, text);
                else standIn.Server.SayToFriend(10004, 10002, text);
                StandIn.Until(() => got != null);
                Assert.Equal(text, got);
                // The buffer the message used drops its oldest half, going from 1000 to 500 with
                // Numbers 500 to 999. The other buffer stays at 1000, and the joined message
                // leaves no fragments behind.
                Assert.Equal((group ? 1000 : 500, group ? 500 : 1000), (bob.normalIMs.Count, bob.clusterIMs.Count));
                Assert.Equal(500u, group ? bob.clusterIMs.Min(m => m.Number) : bob.normalIMs.Min(m => m.Number));
            }
        }

        [Fact]
        public void ADuplicatePushIsDeliveredOnce()
        {
            using (var standIn = new StandIn())
            {
                QQClient bob = standIn.Login(10002);
                var got = new List<string>();
                bob.ReceiveNormalIM += (s, e) => { lock (got) got.Add(e.Message); };

                standIn.Server.SayToFriend(10001, 10002, "once");
                StandIn.Until(() => got.Count == 1);
                // PushAgain sends the same push to 10002 again. Had it been delivered twice, the
                // list would read "once", "once" when it reached two.
                Assert.True(standIn.Server.PushAgain(10002));
                standIn.Server.SayToFriend(10001, 10002, "next");
                StandIn.Until(() => got.Count == 2);
                Assert.Equal(new[] { "once", "next" }, got);
            }
        }
    }
}
