/*
 * Runs group and discussion-group features of QQClient end to end against a StandIn server. Each
 * test logs accounts in and waits with StandIn.Until for pushes and background fetches to fill
 * each client's User.Clusters, Friends or Subjects. It then acts through a client, or changes the
 * server directly, and checks both the client's events and standIn.Server.State. The assertions
 * rely on fixed fixture data: group 200001 (internal id 900001) with four members and creator
 * 10001, group 200002 "Talk" (900002) created by 10002, and discussion group 700001 with three
 * members. Pushes arrive on other threads, so handlers collect events under lock and tests poll
 * instead of asserting at once.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Robot.Framework;
using Robot.Framework.Entities;
using Robot.Framework.HTTPCONN;
using Robot.Framework.Packets;
using Robot.Framework.SDK;
using Xunit;

namespace Robot.Tests
{
    public class GroupTests
    {
        /// <summary>
        /// Single throws if the group is missing or listed twice, so every caller first waits until
        /// the client has loaded its groups.
        /// </summary>
        private static Cluster Robots(QQClient c) => c.User.Clusters.Single(g => g.ExternalId == 200001);

        /// <summary>Milliseconds for what login fetches over the web (the web key comes after the client key).</summary>
        private const int Slow = 15000;

        /// <summary>
        /// Group info (0x72 creator and roles, 0x8F cards, web level names); a group not joined (0x06);
        /// members; the notice (0x7A, 0x01DC), a changed one (0x0206) raising ClusterNoticeChanged at each member.
        /// </summary>
        [Fact]
        public void GroupInformationAndNotice()
        {
            // Web() is needed here because Bkn and the level names come from what login fetches
            // over the web.
            using (var standIn = new StandIn().Web())
            {
                QQClient alice = standIn.Login(10001), carol = standIn.Login(10003);
                // Without this wait, GetClusterInfo could run before the member list exists, and
                // the member checks below would race the login fetch.
                StandIn.Until(() => alice.User.Bkn != 0 && alice.User.Clusters.Count == 2 && Robots(alice).members.Count == 4, Slow);
                // This call takes the internal id 900001 with a 5000 ms wait. Cards and level
                // names fill in later, which is why a second wait follows.
                Cluster robots = alice.GetClusterInfo(900001, 5000);
                StandIn.Until(() => robots.levelname != null && robots.members.Any(m => m.Card == "carol"));
                Assert.Equal(10001u, robots.Creator);
                // The roles are sorted, so the check does not depend on member order. Only the
                // creator 10001 and the admin 10003 count as admins.
                Assert.Equal(new uint[] { 10001, 10003 }, robots.members.Where(m => m.IsAdmin()).Select(m => m.QQ).OrderBy(q => q));
                Assert.Equal("潜水", robots.levelname["1"]);

                // GetCluster looks a group up by its external number and returns its internal id,
                // name and creator. A number with no group, such as 299999, gives null.
                Cluster talk = carol.GetCluster(200002);
                Assert.Equal(new object[] { 900002u, "Talk", 10002u }, new object[] { talk.ClusterId, talk.Name, talk.Creator });
                Assert.Null(carol.GetCluster(299999));

                // Clearing the cache down to the asker forces both lookups to refill it. Member
                // 10002 comes back from the single lookup, and 10003 and 10004 from the batch,
                // making four again. The batch returns nothing, so the test polls.
                robots.members.RemoveAll(m => m.QQ != 10001);
                Assert.Equal("Bob", alice.GetClusterMemberInfo(200001, 10002).Nick);
                alice.GetClusterMemberInfo(200001, new List<uint> { 10003, 10004 });
                StandIn.Until(() => robots.members.Count == 4 && robots.members.All(m => m.Nick != ""));

                // Handlers run on receiving threads, so the shared list is only touched under its
                // lock.
                var changes = new List<ClusterNoticeChangedEventArgs>();
                alice.ClusterNoticeChanged += (s, e) => { lock (changes) changes.Add(e); };
                carol.ClusterNoticeChanged += (s, e) => { lock (changes) changes.Add(e); };
                // The returned text carries a leading line break before the body "welcome". The
                // event's OldNotice below holds the body alone.
                Assert.Equal("\r\nwelcome", alice.GetClusterNotice(robots));
                // The change is made on the server by member 10003, with title "rules" and body
                // "be nice", and is pushed to the members.
                standIn.Server.ChangeNotice(200001, 10003, "rules", "be nice");

                // The test waits for exactly three events across both clients. Only one of them
                // carries alice's own cached Cluster object, the old body and the changer 10003.
                StandIn.Until(() => changes.Count == 3);
                Assert.Equal(new[] { "be nice", "be nice" }, new[] { robots.Notice, Robots(carol).Notice });
                Assert.Single(changes, e => e.Cluster == robots && e.OldNotice == "welcome" && e.QQ == 10003);
            }
        }

        /// <summary>A refused 0x72 reply drops the group from the account's list.</summary>
        [Fact]
        public void RefusedGroupInfoDropsTheGroup()
        {
            using (var standIn = new StandIn())
            {
                QQClient bob = standIn.Login(10002);
                // The group list must be loaded first; otherwise the absence checked below would
                // prove nothing.
                StandIn.Until(() => bob.User.Clusters.Count == 2);
                // Taking bob out of group 200002 on the server makes it refuse his info request.
                // GetClusterInfo then returns null and drops the group from his cache.
                standIn.Server.State.Group(200002).Members.RemoveAll(m => m.QQ == 10002);

                Assert.Null(bob.GetClusterInfo(900002, 5000));
                Assert.DoesNotContain(bob.User.Clusters, c => c.ClusterId == 900002);
            }
        }

        /// <summary>
        /// Right after login the creator may mute: mutes (one member, lifted, all) reach the member; a member
        /// made admin (0x002C) may then mute. Pushes for a member or group not cached still name both.
        /// </summary>
        [Fact]
        public void MuteReachesTheGroup()
        {
            using (var standIn = new StandIn())
            {
                QQClient alice = standIn.Login(10001), bob = standIn.Login(10002);
                var muted = new List<SilencedQQEventArgs>();
                ClusterAdminChangedQQEventArgs admin = null;
                bob.SilencedQQEvent += (s, e) => { lock (muted) muted.Add(e); };
                bob.ClusterAdminChanged += (s, e) => admin = e;
                // This waits until both caches know the creator and all four members, so the
                // pushes below are matched against a complete member list.
                StandIn.Until(() => Robots(alice).Creator == 10001 && Robots(alice).members.Count == 4 && Robots(bob).members.Count == 4);

                // The mute lasts 600 seconds. The event bob receives names the target, the
                // duration and the muting admin 10001.
                Assert.Equal("禁言成功", alice.Silenced(200001, 10002, 600));
                StandIn.Until(() => { lock (muted) return muted.Count == 1; });
                Assert.Equal(new uint[] { 10002, 600, 10001 }, new[] { muted[0].QQ, muted[0].Time, muted[0].ClusterMemberAdmin.QQ });
                // A time of 0 lifts the mute, and the second event carries Time 0.
                Assert.Equal("解除禁言成功", alice.Silenced(200001, 10002, 0));
                StandIn.Until(() => { lock (muted) return muted.Count == 2 && muted[1].Time == 0; });
                Assert.Equal("全体禁言成功", alice.SilencedALL(200001, true));
                // Muting everyone shows on bob's cached group as Silenced == uint.MaxValue rather
                // than as a duration.
                StandIn.Until(() => Robots(bob).Silenced == uint.MaxValue);

                // Bob is a plain member and is refused. Once the admin push updates his cached
                // role, the same call succeeds.
                Assert.Equal("没有禁言权限", bob.Silenced(200001, 10004, 60));
                standIn.Server.SetAdmin(200001, 10002, true);
                StandIn.Until(() => admin != null);
                Assert.True(admin.ClusterMember.IsAdmin());
                Assert.Equal("禁言成功", bob.Silenced(200001, 10004, 60));

                // A role change or mute for a member the cached list lacks, or a mute from a group not
                // cached, still names both.
                Robots(bob).members.RemoveAll(m => m.QQ == 10003);
                // Resetting the field makes the next wait see the new push, not the earlier one.
                admin = null;
                standIn.Server.SetAdmin(200001, 10003, true);
                StandIn.Until(() => admin != null);
                Assert.Equal(new object[] { 10003u, true }, new object[] { admin.ClusterMember.QQ, admin.ClusterMember.IsAdmin() });
                Assert.Equal("禁言成功", alice.Silenced(200001, 10003, 600));
                StandIn.Until(() => { lock (muted) return muted.Any(m => m.QQ == 10003); });
                // The member object built from the push still gets a nonzero mute timestamp.
                Assert.NotEqual(0u, muted.Single(m => m.QQ == 10003).ClusterMember.SilencedTimeStamp);
                // The lock is needed because the client's own threads also change this list.
                lock (bob.User.Clusters) bob.User.Clusters.RemoveAll(c => c.ExternalId == 200001);
                Assert.Equal("禁言成功", alice.Silenced(200001, 10002, 60));
                StandIn.Until(() => { lock (muted) return muted.Any(m => m.Time == 60 && m.QQ == 10002); });
                SilencedQQEventArgs last = muted.Single(m => m.Time == 60 && m.QQ == 10002);
                // With the group gone from bob's cache, the event still carries group number
                // 200001 and member 10002.
                Assert.Equal(new uint[] { 200001, 10002 }, new[] { last.Cluster.ExternalId, last.ClusterMember.QQ });
            }
        }

        /// <summary>
        /// Each case is refused with a message, and no mute is applied. The time case is 30 days
        /// plus one second (2592001 s). The group case uses unknown group 299999, and the QQ case
        /// uses 10009, who is not a member.
        /// </summary>
        [Theory]
        [InlineData(10001u, 30 * 24 * 3600u + 1, "禁言时间错误，不能超过30天")]
        [InlineData(299999u, 60u, "群号码错误")]
        [InlineData(10009u, 60u, "QQ号码错误")]
        public void MuteChecks(uint target, uint time, string expected)
        {
            using (var standIn = new StandIn())
            {
                QQClient alice = standIn.Login(10001);
                StandIn.Until(() => Robots(alice).Creator == 10001 && Robots(alice).members.Count == 4);
                // Only the unknown-group case changes the group. The target 10001 stands for the
                // time case, which mutes 10002.
                uint group = target == 299999 ? target : 200001;

                Assert.Equal(expected, alice.Silenced(group, target == 10001 ? 10002 : target, time));
                // None of the refusals leaves a mute recorded on the server.
                Assert.All(standIn.Server.State.Group(200001).Members, m => Assert.Equal(0u, m.MutedUntil));
            }
        }

        /// <summary>A kick (PC protocol, web or [踢人]) reaches the removed member and the others.</summary>
        [Theory]
        [InlineData("pc")]
        [InlineData("web")]
        [InlineData("[踢人]")]
        public void RemoveMemberReachesTheGroup(string way)
        {
            using (var standIn = new StandIn().Web())
            {
                bool daveHasMembers = false;
                QQClient alice = standIn.Login(10001), bob = standIn.Login(10002);
                // The hook is handed to Login, so it is in place for messages raised while dave
                // logs in. The |= keeps the flag true once a member-list message has been seen.
                QQClient dave = standIn.Login(10004, c => c.SystemMessage += (s, e) => daveHasMembers |= e.Message == SystemMessage.ClusterMember);
                var exits = new List<MemberExitClusterQQEventArgs>();
                bob.MemberExitCluster += (s, e) => { lock (exits) exits.Add(e); };
                dave.MemberExitCluster += (s, e) => { lock (exits) exits.Add(e); };
                StandIn.Until(() => alice.User.Bkn != 0 && Robots(alice).members.Count == 4 && Robots(bob).members.Count == 4 && daveHasMembers, Slow);
                // The PC protocol is used for "pc" and "[踢人]". The web case also passes true as
                // RemoveMember's last argument.
                alice.Config.RemoveMemberPC = way != "web";

                // ReplaceVAL strips the tag, returns "bye", and removes the member it is given as
                // it does so.
                if (way == "[踢人]") Assert.Equal("bye", alice.ReplaceVAL("bye[踢人]", Robots(alice), Robots(alice).members.Single(m => m.QQ == 10004)));
                else Assert.Equal("操作成功", alice.RemoveMember(200001, 10004, false, way == "web"));

                // Two exit events are expected, one for bob and one for dave. Each names 10004 as
                // removed and 10001 as the remover.
                StandIn.Until(() => exits.Count == 2);
                Assert.All(exits, e => Assert.Equal(new uint[] { 10004, 10001 }, new[] { e.ClusterMember.QQ, e.ClusterMemberAdmin.QQ }));
                Assert.Empty(dave.User.Clusters);
                Assert.DoesNotContain(standIn.Server.State.Group(200001).Members, m => m.QQ == 10004);
            }
        }

        /// <summary>
        /// The four refusals are: a plain member kicking, an unknown group, adding someone already
        /// in the group, and inviting a non-friend. In every case the group keeps its four members.
        /// </summary>
        [Theory]
        [InlineData(10002u, 200001u, true, "没有权限")]
        [InlineData(10001u, 299999u, true, "没有找到该群")]
        [InlineData(10001u, 200001u, false, "对方已是群成员")]
        [InlineData(10002u, 200001u, false, "不是好友，不能邀请入群")]
        public void MemberChangesRefused(uint actor, uint group, bool remove, string expected)
        {
            using (var standIn = new StandIn())
            {
                QQClient c = standIn.Login(actor);
                StandIn.Until(() => c.User.Clusters.Count == 2 && c.User.Friends.Count > 0);

                // Actor 10001 tries to add 10002, who is already a member. Actor 10002 tries to
                // add 10004, who is not his friend.
                Assert.Equal(expected, remove ? c.RemoveMember(group, 10004, false, false) : c.AddMember(group, actor == 10001 ? 10002u : 10004u));
                Assert.Equal(4, standIn.Server.State.Group(200001).Members.Count);
            }
        }

        /// <summary>A card cut to 101 bytes, set by an admin (PC or web), reaches the member (0x002F, HttpConn 0x514).</summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ModifyMemberCardReachesTheMember(bool web)
        {
            using (var standIn = new StandIn().Web())
            {
                QQClient alice = standIn.Login(10001), bob = standIn.Login(10002);
                CardChangedQQEventArgs changed = null;
                bob.CardChanged += (s, e) => changed = e;
                StandIn.Until(() => alice.User.Bkn != 0 && bob.User.Bkn != 0 && Robots(alice).members.Count == 4 && Robots(bob).members.Count == 4, Slow);
                // Each '名' takes 3 bytes in UTF-8. Under the 101-byte cut, 33 characters (99
                // bytes) fit and 34 (102 bytes) would not, which the 33 checked below confirms.
                string card = alice.SubstringCard(new string('名', 40));

                // Bob is not an admin, so changing carol's card fails, and carol's card stays
                // "carol" on the server.
                Assert.False(bob.ModifyMemberCard(200001, 10003, "x", web));
                Assert.True(alice.ModifyMemberCard(200001, 10002, card, web));

                StandIn.Until(() => changed != null);
                Assert.Equal(33, card.Length);
                Assert.Equal(new object[] { 10002u, card }, new object[] { changed.ClusterMember.QQ, changed.ClusterMember.Card });
                Assert.Equal("carol", standIn.Server.State.Group(200001).Members.Single(m => m.QQ == 10003).Card);
                // A card change the group has not logged: the reply has no member.
                Assert.False(new MemberCard(bob.User) { ExternalId = 200001, Index = 99 }.Post());
            }
        }

        /// <summary>A disband request (0x0D) names its group: a member's is refused, the creator's disbands it.</summary>
        [Fact]
        public void DisbandRequestNamesTheGroup()
        {
            using (var standIn = new StandIn())
            {
                QQClient alice = standIn.Login(10001), bob = standIn.Login(10002);

                // Data[1] is the reply's result byte. Alice is not the creator of Talk (900002),
                // so she gets 1 and the group survives. Creator bob gets 0 and the group is
                // removed, while 200001 is left untouched.
                Assert.Equal(1, alice.Send(new ClusterDisbandOutPacket(alice) { ClusterId = 900002 }, 5000).Data[1]);
                Assert.NotNull(standIn.Server.State.Group(200002));
                Assert.Equal(0, bob.Send(new ClusterDisbandOutPacket(bob) { ClusterId = 900002 }, 5000).Data[1]);
                Assert.Null(standIn.Server.State.Group(200002));
                Assert.NotNull(standIn.Server.State.Group(200001));
            }
        }

        /// <summary>An invitation (AddMember) accepted adds the invitee, the others told; leaving tells them too.</summary>
        [Fact]
        public void InviteAcceptAndLeave()
        {
            using (var standIn = new StandIn())
            {
                QQClient alice = standIn.Login(10001), bob = standIn.Login(10002), dave = standIn.Login(10004);
                AddedToClusterInviteQQEventArgs invite = null;
                AddedToClusterQQEventArgs added = null;
                var exits = new List<MemberExitClusterQQEventArgs>();
                dave.AddedToClusterInvite += (s, e) => invite = e;
                bob.AddedToCluster += (s, e) => added = e;
                bob.MemberExitCluster += (s, e) => { lock (exits) exits.Add(e); };
                dave.MemberExitCluster += (s, e) => { lock (exits) exits.Add(e); };
                // The test waits until alice knows her three friends and dave his one group, so
                // the invitation and the exit count start from a full state.
                StandIn.Until(() => alice.User.Friends.Count == 3 && dave.User.Clusters.Count == 1);

                // Alice, a member of Talk, invites her friend dave. Dave's invitation event names
                // her as the inviting admin.
                Assert.Equal("操作成功", alice.AddMember(200002, 10004));
                StandIn.Until(() => invite != null);
                Assert.Equal(10001u, invite.ClusterMemberAdmin.QQ);
                Assert.Equal("操作成功", dave.AgreeAddedToClusterInvite(200002));
                StandIn.Until(() => added != null && dave.User.Clusters.Any(c => c.Name == "Talk"));
                // Bob's join event names dave, the inviter 10001, and IsInvite true.
                Assert.Equal(new object[] { 10004u, 10001u, true }, new object[] { added.ClusterMember.QQ, added.ClusterMemberAdmin.QQ, added.IsInvite });

                Assert.Equal("操作成功", dave.ExitCluster(200002));
                // Both bob and dave are told of the exit, and dave is left with his original
                // single group.
                StandIn.Until(() => exits.Count == 2);
                Assert.All(exits, e => Assert.Equal(10004u, e.ClusterMember.QQ));
                Assert.Single(dave.User.Clusters);
            }
        }

        /// <summary>Joining past a captcha: the request reaches the creator, who agrees or refuses (with a reason).</summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void JoinWithCaptchaAndAnswer(bool agree)
        {
            using (var standIn = new StandIn().Web())
            {
                // Captcha is switched on before login, so the join below has to pass it.
                standIn.Server.State.Group(200002).Captcha = true;
                QQClient bob = standIn.Login(10002), dave = standIn.Login(10004);
                VerifyImageQQEventArgs image = null;
                AddToClusterNeedAuthQQEventArgs request = null;
                AddedToClusterQQEventArgs added = null;
                RejectJoinClusterQQEventArgs refused = null;
                // The handler answers the captcha inside the join call by sending the image file's
                // own text as the code. The test checks image right after JoinCluster returns,
                // without waiting.
                dave.VerifyImage += (s, e) => { image = e; dave.SendVerifyCode(e.Session, File.ReadAllText(e.ImageFile)); };
                bob.AddToClusterNeedAuth += (s, e) => request = e;
                dave.AddedToCluster += (s, e) => added = e;
                dave.RejectJoinCluster += (s, e) => refused = e;
                StandIn.Until(() => bob.User.Bkn != 0 && dave.User.Clusters.Count == 1, Slow);
                try
                {
                    Assert.Equal("操作成功", dave.JoinCluster(200002, "let me in"));
                    // The captcha event carries the group number 200002 in its QQ field.
                    Assert.Equal(200002u, image.QQ);
                    StandIn.Until(() => request != null);
                    Assert.Equal(new object[] { 10004u, "let me in" }, new object[] { request.QQ, request.Message });
                    Assert.Contains(bob.GetQunSysMsg(), m => m.QQ == 10004 && m.ExternalId == 200002 && m.AddMsg == "let me in");
                    // The reason "full" only reaches dave when the request is refused.
                    Assert.Equal("操作成功", bob.AgreeJoinCluster(200002, 10004, agree, "full"));

                    if (agree) StandIn.Until(() => added != null && dave.User.Clusters.Any(c => c.Name == "Talk"));
                    else StandIn.Until(() => refused != null && refused.Message == "full" && refused.ClusterMemberAdmin.QQ == 10002);
                    Assert.Equal(agree, standIn.Server.State.Group(200002).Members.Any(m => m.QQ == 10004));
                }
                finally
                {
                    // The image file written for the captcha is deleted even when an assertion
                    // fails.
                    if (image != null) File.Delete(image.ImageFile);
                }
            }
        }

        /// <summary>
        /// Discussion groups listed after login (HttpConn 0xC10; none for Dave), created (AddMeSubject), renamed,
        /// grown, the request code, left (others told).
        /// </summary>
        [Fact]
        public void DiscussionGroups()
        {
            using (var standIn = new StandIn().Web())
            {
                QQClient alice = standIn.Login(10001), bob = standIn.Login(10002), dave = standIn.Login(10004);
                AddMeSubjectQQEventArgs addedMe = null;
                bob.AddMeSubject += (s, e) => addedMe = e;
                // The test waits for alice's discussion 700001 with its three members, and for
                // dave's Bkn, before asking dave's list.
                StandIn.Until(() => alice.User.Subjects.Any(s => s.ClusterId == 700001 && s.Members.Count == 3) && dave.User.Bkn != 0, Slow);
                // Dave is in no discussion group, so fetching them leaves his list empty.
                dave.GetAllSubjects();
                Assert.Empty(dave.User.Subjects);

                Subject plan = alice.CreateSubject("plan", new List<uint> { 10002 });
                StandIn.Until(() => addedMe != null && bob.User.Subjects.Any(s => s.ClusterId == plan.ClusterId));
                Assert.Equal(new object[] { "plan", 10001u, plan.ClusterId }, new object[] { plan.Title, addedMe.QQ, addedMe.ClusterId });
                Assert.True(alice.ModifySubjectTitle(plan.ClusterId, "plan B"));
                // Change type 1 adds 10003, so the group's members become 10001, 10002 and 10003.
                Assert.True(alice.ModifySubjectMember(plan.ClusterId, 1, new List<uint> { 10003 }));
                Assert.Equal(new uint[] { 10001, 10002, 10003 }, alice.GetSubject(plan.ClusterId).Members);
                Assert.Equal("plan B", plan.Title);
                string code = alice.GetSubjectRequestCode(plan.ClusterId);
                Assert.NotEmpty(code);
                // Any member gets the same request code for a group.
                Assert.Equal(code, bob.GetSubjectRequestCode(plan.ClusterId));

                Assert.Equal("操作成功", bob.ExitSubject(plan.ClusterId));
                // Alice's cached group loses bob through a push. After that, bob can neither look
                // up nor rename the group.
                StandIn.Until(() => !plan.Members.Contains(10002));
                Assert.Null(bob.GetSubject(plan.ClusterId));
                Assert.False(bob.ModifySubjectTitle(plan.ClusterId, "mine"));
            }
        }

        /// <summary>The https transfer (p_skey of qun.qq.com and bkn) makes a discussion group a group; a wrong key is refused.</summary>
        [Fact]
        public void TransferDiscussionGroupMakesAGroup()
        {
            using (var standIn = new StandIn().Web())
            {
                QQClient alice = standIn.Login(10001);
                // The transfer needs both Bkn and the group-site key in Cookie0x1d, which arrive
                // after login.
                StandIn.Until(() => alice.User.Bkn != 0 && alice.User.Cookie0x1d.ContainsKey("qun.qq.com"), Slow);
                string key = alice.User.Cookie0x1d["qun.qq.com"];
                // With the wrong key, the server's refusal comes back as raw JSON with ec 1. The
                // key is restored before the real transfer.
                alice.User.Cookie0x1d["qun.qq.com"] = "wrong";
                Assert.Equal("{\"ec\":1,\"em\":\"无权操作\"}", alice.TransferDiscussionGroup(700001, "new group"));
                alice.User.Cookie0x1d["qun.qq.com"] = key;

                string answer = alice.TransferDiscussionGroup(700001, "new group");

                var group = standIn.Server.State.Groups.Single(g => g.Name == "new group");
                // The successful reply's gc is the new group's number. That group holds the
                // discussion's three members, and the discussion itself is removed.
                Assert.Equal("{\"ec\":0,\"em\":\"\",\"gc\":" + group.ExternalId + "}", answer);
                Assert.Equal(new uint[] { 10001, 10002, 10003 }, group.Members.Select(m => m.QQ));
                Assert.Null(standIn.Server.State.Subject(700001));
            }
        }
    }
}
