using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Robot.Framework;
using Robot.Framework.Entities;
using Robot.Framework.Utils;
using Xunit;

namespace Robot.Tests
{
    /// <summary>
    /// Message variables. Each test's robot account has a number of its own, so its SQLite ledger
    /// (./QQ/{QQ}/DataBase/Data.db) starts empty; the folder is removed afterwards.
    /// </summary>
    public class VariableTests : IDisposable
    {
        static int next = new Random().Next(1000000);
        readonly uint qq = 3000000000u + (uint)Interlocked.Increment(ref next);
        readonly QQClient client;
        readonly Cluster cluster = new Cluster { ExternalId = 200001, Name = "Robots", Notice = "welcome", Creator = 10001 };
        readonly ClusterMember member = new ClusterMember { QQ = 10002, Nick = "Bob", Card = "bobby" };

        public VariableTests()
        {
            client = Program.CreateClient(qq, "password");
            client.User.NickName = "Robo";
            cluster.members.Add(member);
            cluster.members.Add(new ClusterMember { QQ = qq, Nick = "Robo", Card = "robocard" });
        }

        public void Dispose()
        {
            string dir = Util.MapPath($"./QQ/{qq}", false);
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
        }

        /// <summary>
        /// A group reply is filled from the group, the member, the member's ledger and the robot;
        /// random numbers and faces stay in range; a credits tag changes the ledger; the acting tags
        /// leave the text (the client knows no such group here, so nothing is sent).
        /// </summary>
        [Fact]
        public void GroupReplyIsFilledFromItsInputs()
        {
            client.db.UpdateQQPay(member.QQ, 1234.5m);

            string text = client.ReplaceVAL("[群名]/[群号]/[群主]/[群人数]/[QQ]/[昵称]/[名片或昵称]/[余额]/[积分2-3][积分2]/" +
                "[机器人昵称]/[机器人名片]/[机器人QQ]/[年][换行][随机数6]/[随机表情]/[随机符号表情][禁言60][踢人][全体禁言]", cluster, member);

            Assert.Matches($@"^Robots/200001/10001/2/10002/Bob/bobby/{Regex.Escape(1234.5m.ToString("n"))}/-3/Robo/robocard/{qq}/{DateTime.Now.Year}\n" +
                @"[0-5]/\[face([0-9]|[1-9][0-9]|1[0-6][0-9]|170)\]/\[0x[0-9A-F]+\]$", text);
            Assert.Equal(-3, client.db.GetExtcredits(cluster.ExternalId, member.QQ).Extcredits2);
        }

        /// <summary>
        /// An empty message stays empty; [随机数0] gives 0; [昵称n] is cut to the nickname's length;
        /// credits tags are applied before any [积分n] is read, per group or, for one user, in group 0.
        /// </summary>
        [Theory]
        [InlineData(0, "", "")]
        [InlineData(1, "", "")]
        [InlineData(2, "", "")]
        [InlineData(0, "[随机数0]", "0")]
        [InlineData(2, "[昵称2]/[昵称9]", "Bo/Bob")]
        [InlineData(2, "[积分1]/[积分1+20][积分1-5]", "15/")]
        [InlineData(1, "[积分1]/[积分1+20]", "20/")]
        public void Rules(int overload, string message, string expected)
        {
            string text = overload == 0 ? client.ReplaceVAL(message)
                : overload == 1 ? client.ReplaceVAL(message, member.QQ)
                : client.ReplaceVAL(message, cluster, member);

            Assert.Equal(expected, text);
        }

        /// <summary>Right after login, the acting tags of a group reply mute the member and the whole group through the stand-in.</summary>
        [Fact]
        public void ActingTagsMuteThroughTheStandIn()
        {
            using (var standIn = new StandIn())
            {
                QQClient alice = standIn.Login(10001);
                Cluster robots = null;
                StandIn.Until(() => (robots = alice.User.Clusters.Single(g => g.ExternalId == 200001)).Creator == 10001 && robots.members.Exists(m => m.QQ == 10004));

                Assert.Equal("", alice.ReplaceVAL("[禁言60][全体禁言]", robots, robots.members.Find(m => m.QQ == 10004)));

                var group = standIn.Server.State.Group(200001);
                Assert.NotEqual(0u, group.Members.Find(m => m.QQ == 10004).MutedUntil);
                Assert.NotEqual(0u, group.MuteAll);
            }
        }
    }
}
