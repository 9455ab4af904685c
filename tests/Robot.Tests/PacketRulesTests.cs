/*
 * Runs hand-built, already-decrypted reply bodies through ParseBody and checks the paging fields
 * each reply exposes and the lists it writes into the user. Parse attaches the user and body
 * before parsing, and NewUser silences logging before creating a fresh user. The group list is
 * read in two pages, and the remark list until NextQQ is zero.
 */
using System.Linq;
using Robot.Framework;
using Robot.Framework.Packets;
using Robot.Framework.Utils;
using Xunit;

namespace Robot.Tests
{
    /// <summary>
    /// Paging rules the login chains rest on, read from reply bodies as ParseBody gets them
    /// (already decrypted). Needs the real ByteBuffer.
    /// </summary>
    public class PacketRulesTests
    {
        /// <summary>
        /// Sets the user and Data directly instead of going through header parsing, then returns
        /// the same packet so the test can read what ParseBody filled in.
        /// </summary>
        static T Parse<T>(T packet, QQUser user, params byte[] body) where T : InPacket
        {
            packet.user = user;
            packet.Data = body;
            packet.ParseBody();
            return packet;
        }

        static QQUser NewUser()
        {
            // Packets built without a client log the failed header parse; keep it off disk.
            QQLog.LogEvent = (f, a) => { };
            return new QQUser(10000, "pw");
        }

        [Fact]
        public void GroupListPagesUntilFinishedAndFillsClusters()
        {
            QQUser user = NewUser();
            var page1 = Parse(new x0134InPacket(null, null, null), user,
                0, 0, 0, 2, 0,
                0, 0, 0, 1, 0, 0, 0x27, 0x11, 0, 1, (byte)'A',
                0, 0, 0, 2, 0, 0, 0x27, 0x12, 0, 1, (byte)'B');
            Assert.False(page1.Finished);
            // The next page starts where this one ended: 0 + 2 = 2, which is why the second body
            // begins with 0, 2.
            Assert.Equal(2, page1.Offset + page1.MemberCount);
            var page2 = Parse(new x0134InPacket(null, null, null), user,
                0, 2, 0, 1, 1,
                0, 0, 0, 1, 0, 0, 0x27, 0x13, 0, 1, (byte)'C');
            Assert.True(page2.Finished);
            // After both pages, user.Clusters holds 10003 and then 10002, and the first entry's
            // name comes from the second page.
            Assert.Equal(new uint[] { 10003, 10002 }, user.Clusters.Select(c => c.ExternalId));
            Assert.Equal("C", user.Clusters[0].Name);
        }

        [Fact]
        public void RemarkPagingStopsAtNextQQZero()
        {
            QQUser user = NewUser();
            var page1 = Parse(new x003eInPacket(null, null, null), user,
                0x0E, 0, 0, 0, 0x27, 0x20,
                0, 0, 0x27, 0x15, 0, 2, (byte)'h', (byte)'i');
            // NextQQ is the number to ask from next; here it is 0x2720, that is 10016, while the
            // remark "hi" lands on friend 10005 (0x2715).
            Assert.Equal(10016u, page1.NextQQ);
            Assert.Equal("hi", user.Friends.Single(f => f.QQ == 10005).Remark);
            // A reply whose NextQQ is 0 marks the last page.
            var last = Parse(new x003eInPacket(null, null, null), user, 0x0E, 0, 0, 0, 0, 0);
            Assert.Equal(0u, last.NextQQ);
            // A body holding only this leading byte and a zero reply code parses as ReplyCode.OK.
            var modify = Parse(new x003eInPacket(null, null, null), user, 0x0F, 0);
            Assert.Equal(ReplyCode.OK, modify.ReplyCode);
        }
    }
}
