/*
 * Runs whole-client scenarios against StandIn, which provides a server with per-account State and
 * logs clients in with Login, which returns a QQClient. An optional callback lets a test attach
 * handlers before the login runs. Lists and pushes arrive asynchronously, so tests wait on
 * conditions through StandIn.Until rather than asserting at once. Each test disposes its StandIn
 * at the end of a using block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Robot.Framework;
using Robot.Framework.Packets;
using Robot.Framework.SDK;
using Xunit;

namespace Robot.Tests
{
    public class SessionTests
    {
        /// <summary>
        /// Login completion: the 0x00EC reply logs in, saves the server, and the follow-up requests
        /// page through remarks, then friends' online status and nicknames, groups and their members,
        /// signatures, the level and the web key.
        /// </summary>
        [Fact]
        public void LoginCompletionFetchesTheAccountsLists()
        {
            using (var standIn = new StandIn())
            {
                // 10002 logs in first so it is online when 10001 fetches friend status; the test
                // expects 10002 online and 10003 offline.
                standIn.Login(10002);
                var messages = new List<SystemMessage>();
                QQLevelQQEventArgs level = null;
                bool successed = false;
                // Handlers are attached inside the callback, before the login runs, so events
                // raised during login are not missed.
                QQClient client = standIn.Login(10001, c =>
                {
                    c.LoginSuccessed += (s, e) => successed = true;
                    c.SystemMessage += (s, e) => { lock (messages) messages.Add(e.Message); };
                    c.QQLevel += (s, e) => level = e;
                });

                // Checked straight after Login returns, so LoginSuccessed has already been raised
                // by then.
                Assert.True(successed);
                Assert.Equal("UDP", client.Config.Protocol);
                // The server address is persisted in 10001's saved RobotConfig.
                Assert.Equal("127.0.0.1", PluginConfig.Load<RobotConfig>(10001).Server);
                // The follow-up requests complete after login, so the lists are polled until all
                // of them are filled in.
                StandIn.Until(() => client.User.Friends.Count == 3 && client.User.Friends.All(f => f.NickName != null && f.NickName != "")
                    && client.User.Clusters.Count == 2 && client.User.Clusters.All(g => g.members.Count > 0)
                    && level != null && client.User.Cookie0x1d.ContainsKey("skey"));
                // Subset only needs both messages to appear at least once; others may come too.
                lock (messages) Assert.Subset(new HashSet<SystemMessage>(messages), new HashSet<SystemMessage> { SystemMessage.FirendStatus, SystemMessage.FriendNick });
                Assert.Equal("Bob", client.User.Friends.Single(f => f.QQ == 10002).NickName);
                Assert.Equal(new[] { QQStatus.在线, QQStatus.离线 }, new[] { 10002u, 10003u }.Select(q => client.User.Friends.Single(f => f.QQ == q).QQStatus).ToArray());
                Assert.Equal(new uint[] { 10001, 10002, 10003, 10004 }, client.User.Clusters.Single(g => g.ExternalId == 200001).members.Select(m => m.QQ).OrderBy(q => q));
                // The expected level is 10001 % 64 = 17.
                Assert.Equal(10001 % 64, level.Level);
                // Signatures come at the end of the chain, so they are waited for separately.
                StandIn.Until(() => messages.Contains(SystemMessage.FriendSignature) && client.User.Friends.Single(f => f.QQ == 10003).Signature.Sig == "busy");
            }
        }

        /// <summary>The keep-alive reply raises KeepAlive, or logs out once it is later than the licence's end time.</summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void KeepAliveReplyChecksTheEndTime(bool licensed)
        {
            using (var standIn = new StandIn())
            {
                QQClient client = standIn.Login(10002);
                // Only the licensed case moves EndTime 30 days ahead; otherwise it stays as it was
                // after login.
                if (licensed) client.User.EndTime = DateTime.Now.AddDays(30);
                KeepAliveQQEventArgs alive = null;
                client.KeepAlive += (s, e) => alive = e;

                // The reply is handled before Send returns, so the assertions below need no
                // waiting.
                client.Send(new x0058OutPacket(client), 5000);

                if (licensed)
                {
                    Assert.Equal(LoginStatus.Login, client.User.LoginStatus);
                    // This is the first keep-alive reply for the session, so AliveCount is 1.
                    Assert.Equal(1, alive.AliveCount);
                    Assert.InRange(alive.ServerTime, DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
                }
                else
                {
                    Assert.Null(alive);
                    // Past the end time the reply raises no KeepAlive and logs the client out
                    // instead.
                    Assert.Equal(LoginStatus.Logout, client.User.LoginStatus);
                }
            }
        }

        /// <summary>A status change holds only once confirmed; online friends get the status push.</summary>
        [Fact]
        public void ChangeQQStatusReachesFriends()
        {
            using (var standIn = new StandIn())
            {
                QQClient alice = standIn.Login(10001);
                QQClient bob = standIn.Login(10002);
                StatusChangedQQEventArgs changed = null;
                bob.StatusChanged += (s, e) => changed = e;

                // Returns true once the server confirms, and only then does alice's own status
                // change.
                Assert.True(alice.ChangeQQStatus(QQStatus.忙碌, "meeting"));

                Assert.Equal(QQStatus.忙碌, alice.User.Status);
                Assert.Equal(50, standIn.Server.State.Account(10001).Status);
                // The push to bob is asynchronous, so it is waited for.
                StandIn.Until(() => changed != null);
                Assert.Equal(10001u, changed.friend.QQ);
                Assert.Equal(QQStatus.忙碌, changed.friend.QQStatus);
            }
        }

        /// <summary>A second login of one account pushes the lost-connection notice to the first.</summary>
        [Fact]
        public void SecondLoginDisconnectsTheFirst()
        {
            using (var standIn = new StandIn())
            {
                QQClient first = standIn.Login(10003);
                LostConnectionQQEventArgs lost = null;
                first.LostConnection += (s, e) => lost = e;

                // Logging in to the same account again triggers the notice to the first client.
                standIn.Login(10003);

                StandIn.Until(() => lost != null);
                // Checks only for the substring as it stands, not the whole message.
                Assert.Contains("另一地点", lost.Message);
            }
        }

        /// <summary>
        /// A reply under another key is dropped as undecryptable, so its waiter times out, and once
        /// the resends are spent the request raises SendTimeOutEvent.
        /// </summary>
        [Fact]
        public void ReplyUnderAnotherKeyIsDroppedAndTimesOut()
        {
            using (var standIn = new StandIn())
            {
                QQClient client = standIn.Login(10004);
                bool timedOut = false;
                // The |= keeps the flag true once set, and only the x0058 request counts, so
                // timeouts of other packets are ignored.
                client.connect.SendTimeOutEvent += (s, e) => timedOut |= e.outPacket is x0058OutPacket;
                client.User.EndTime = DateTime.Now.AddDays(30);
                // From here on the server encrypts replies under a key the client does not hold,
                // so they fail to decrypt and are dropped.
                standIn.Server.State.Account(10004).SessionKey = "FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFF";

                // Send returns null when no reply arrives within 1000 ms.
                Assert.Null(client.Send(new x0058OutPacket(client), 1000));
                // Resends continue after the waiter gives up, so the timeout event is allowed up
                // to 20 s.
                StandIn.Until(() => timedOut, 20000);
                // Neither the dropped reply nor the timeout changes the login status.
                Assert.Equal(LoginStatus.Login, client.User.LoginStatus);
            }
        }
    }
}
