using System.Collections.Generic;
using System.IO;
using System.Linq;
using Robot.Framework;
using Robot.Framework.Entities;
using Robot.Framework.SDK;
using Robot.Framework.Utils;
using Xunit;

namespace Robot.Tests
{
    public class FriendTests
    {
        /// <summary>The target's add-me rule (set by SetAddMeFriend, with questions for type 3) decides an AddFriend request.</summary>
        [Theory]
        [InlineData((byte)0, "", "hi", "操作成功")]
        [InlineData((byte)2, "", "hi", "对方拒绝被添加为好友")]
        [InlineData((byte)3, "1+1?|2", "2", "操作成功")]
        [InlineData((byte)3, "1+1?|2", "3", "问题回答错误")]
        public void AddFriendFollowsTheTargetsRule(byte rule, string questions, string message, string expected)
        {
            using (var standIn = new StandIn())
            {
                QQClient bob = standIn.Login(10002);
                QQClient dave = standIn.Login(10004);
                AddMeFriendQQEventArgs added = null;
                bob.AddMeFriend += (s, e) => added = e;
                Assert.Equal("设置成功", bob.SetAddMeFriend(rule, questions.Split(new[] { '|' }, System.StringSplitOptions.RemoveEmptyEntries)));

                Assert.Equal(expected, dave.AddFriend(10002, message));

                bool friends = expected == "操作成功";
                if (friends) StandIn.Until(() => added != null);
                Assert.Equal(friends ? 10004u : 0u, added?.QQ ?? 0);
                Assert.Equal(friends, standIn.Server.State.Account(10004).Friends.Contains(10002));
            }
        }

        /// <summary>
        /// A request to an account that wants to approve reaches it as AddMeFriendNeedAuth ([赞] in the
        /// message likes the target ten times first); AgreeFriendInvite 3 befriends both ways, 4 lets the
        /// asker add, 5 refuses.
        /// </summary>
        [Theory]
        [InlineData((byte)3)]
        [InlineData((byte)4)]
        [InlineData((byte)5)]
        public void AddFriendRequestIsAnswered(byte agree)
        {
            using (var standIn = new StandIn())
            {
                QQClient carol = standIn.Login(10003);
                QQClient dave = standIn.Login(10004);
                AddMeFriendNeedAuthQQEventArgs asked = null;
                AddMeFriendQQEventArgs added = null;
                carol.AddMeFriendNeedAuth += (s, e) => asked = e;
                dave.AddMeFriend += (s, e) => added = e;

                Assert.Equal("操作成功", dave.AddFriend(10003, "hello[赞]"));

                StandIn.Until(() => asked != null);
                Assert.Equal(new object[] { 10004u, "hello", "Dave" }, new object[] { asked.QQ, asked.Message, asked.Nick });
                Assert.Equal(10u, standIn.Server.State.Account(10003).Likes);
                Assert.True(carol.AgreeFriendInvite(10004, agree));
                Assert.Equal(agree != 5, standIn.Server.State.Account(10004).Friends.Contains(10003));
                Assert.Equal(agree == 3, standIn.Server.State.Account(10003).Friends.Contains(10004));
                Assert.Equal(agree == 3, carol.User.Friends.Any(f => f.QQ == 10004));
                if (agree == 3) StandIn.Until(() => added != null && added.QQ == 10003);
            }
        }

        /// <summary>With no 0x00AE answer (the reply can't be read) AddFriend gives up after its 5-second wait.</summary>
        [Fact]
        public void AddFriendTimesOut()
        {
            using (var standIn = new StandIn())
            {
                QQClient dave = standIn.Login(10004);
                standIn.Server.State.Account(10004).SessionKey = "FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFF";

                Assert.Equal("操作超时", dave.AddFriend(10002, "hi"));
            }
        }

        /// <summary>DeleteFriend ends the friendship on both sides (the other client drops it on the 0x0081 push); a stranger is refused locally.</summary>
        [Theory]
        [InlineData(10001u, "操作成功")]
        [InlineData(10002u, "没有找到该好友")]
        public void DeleteFriendEndsTheFriendship(uint qq, string expected)
        {
            using (var standIn = new StandIn())
            {
                QQClient alice = standIn.Login(10001);
                QQClient dave = standIn.Login(10004);
                StandIn.Until(() => dave.User.Friends.Any(f => f.QQ == 10001));

                Assert.Equal(expected, dave.DeleteFriend(qq));

                if (qq != 10001) return;
                Assert.DoesNotContain(10001u, standIn.Server.State.Account(10004).Friends);
                Assert.DoesNotContain(10004u, standIn.Server.State.Account(10001).Friends);
                StandIn.Until(() => alice.User.Friends.All(f => f.QQ != 10004));
            }
        }

        /// <summary>ModifyQQInfo (0x0004 with a type-7 token) changes the profile that GetFriend (then cached) and SearchFriend show; ModifyRemark changes the local remark once answered.</summary>
        [Fact]
        public void LookupsShowTheChangedProfile()
        {
            using (var standIn = new StandIn())
            {
                QQClient alice = standIn.Login(10001);
                QQClient bob = standIn.Login(10002);

                Assert.True(alice.ModifyQQInfo(NickName: "Alicia", Intro: "robot"));

                Assert.Equal("Alicia", alice.User.NickName);
                Friend found = bob.GetFriend(10001);
                Assert.Equal(new[] { "Alicia", "robot" }, new[] { found.NickName, found.Intro });
                Assert.Same(found, bob.GetFriend(10001));
                Assert.Equal(new[] { "10001 Alicia" }, bob.SearchFriend().Select(f => f.QQ + " " + f.NickName));
                StandIn.Until(() => bob.User.Friends.Any(f => f.QQ == 10001));
                Assert.True(bob.ModifyRemark(10001, "boss"));
                Assert.Equal("boss", bob.User.Friends.Single(f => f.QQ == 10001).Remark);
                Assert.Equal("boss", standIn.Server.State.Account(10002).Remarks["10001"]);
            }
        }

        /// <summary>ModifySignature modifies, or deletes for blank text; friends get SignatureChanged; GetSignature answers a batch, or null without waiting.</summary>
        [Theory]
        [InlineData("hi")]
        [InlineData(" ")]
        public void ModifySignatureReachesFriends(string signature)
        {
            using (var standIn = new StandIn())
            {
                QQClient alice = standIn.Login(10001);
                QQClient bob = standIn.Login(10002);
                Friend changed = null;
                bob.SignatureChanged += (s, e) => changed = e.friend;

                Assert.True(alice.ModifySignature(signature));

                StandIn.Until(() => changed != null);
                Assert.Equal(10001u, changed.QQ);
                if (signature != " ") Assert.Equal(signature, changed.Signature.Sig);
                Assert.Equal(new[] { signature.Trim(), "busy" }, bob.GetSignature(new List<uint> { 10001, 10003 }).Select(f => f.Signature.Sig));
                Assert.Null(bob.GetSignature(new List<uint> { 10001 }, 0));
            }
        }

        /// <summary>Only the [图片=...] form asks for an upload sign; the https upload under it becomes the avatar GetQQFace gives.</summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ModifyProfilePicUploadsTheAvatar(bool wrapped)
        {
            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllBytes(file, new byte[] { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 });
                using (var standIn = new StandIn().Web())
                {
                    QQClient alice = standIn.Login(10001);

                    Assert.Equal(wrapped, alice.ModifyProfilePic(wrapped ? "[图片=" + file + "/]" : file));

                    Assert.Equal(wrapped ? 1u : 0u, standIn.Server.State.Account(10001).UploadSigns);
                    if (wrapped) Assert.Equal(File.ReadAllBytes(file), new HttpWebClient().DownloadData(alice.GetQQFace(10001, 1)));
                }
            }
            finally { File.Delete(file); }
        }
    }
}
