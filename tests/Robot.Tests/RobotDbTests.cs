/*
 * Tests the credits and balance ledger that RobotDb keeps in a per-account database file. Each
 * test instance takes a QQ number unique within the run and a default RobotConfig, opens RobotDb
 * through Open, calls ledger methods and reads the results back. Dispose deletes the account
 * folder afterwards. Because Open creates a new RobotDb over the same file each time, reopening
 * sees earlier writes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Dapper;
using Robot.Framework;
using Robot.Framework.Utils;
using Xunit;

namespace Robot.Tests
{
    /// <summary>
    /// The credits and balance ledger. RobotDb keeps its file at ./QQ/{QQ}/DataBase/Data.db next to
    /// the assembly, so each test takes its own QQ number and removes that folder afterwards.
    /// </summary>
    public class RobotDbTests : IDisposable
    {
        /// <summary>
        /// The starting point is random, and Interlocked.Increment keeps the numbers distinct even
        /// when instances are created on several threads.
        /// </summary>
        static int next = new Random().Next(1000000);
        /// <summary>
        /// A long above the uint range plus the counter gives every test instance its own folder.
        /// </summary>
        readonly long qq = 8000000000L + Interlocked.Increment(ref next);
        /// <summary>
        /// Tests may change config before Open; GlobalCreditsFoldToGroupZero sets GlobalExtcredits
        /// this way.
        /// </summary>
        readonly RobotConfig config = new RobotConfig();

        RobotDb Open() => new RobotDb(qq, config);

        public void Dispose()
        {
            string dir = Util.MapPath($"./QQ/{qq}", false);
            // Deletes the folder recursively, including the database file and anything copied in
            // by RestoreDb.
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
        }

        [Fact]
        public void CreditsAreKeptPerGroupAndMember()
        {
            var db = Open();
            Assert.True(File.Exists(Util.MapPath($"./QQ/{qq}/DataBase/Data.db", false)));
            // Reading a member that has no row yet creates one: Id is positive and every credit
            // starts at 0.
            var row = db.GetExtcredits(20001, 5);
            Assert.True(row.Id > 0);
            Assert.Equal(0, row.Extcredits3);

            // UpdateExtcredits returns the new total for that type: 0 + 50 = 50, then 50 − 20 =
            // 30. Group 20002 keeps its own 7, and a change of 0 returns the current 30.
            Assert.Equal(50, db.UpdateExtcredits(20001, 5, 3, 50));
            Assert.Equal(30, db.UpdateExtcredits(20001, 5, 3, -20));
            Assert.Equal(7, db.UpdateExtcredits(20002, 5, 3, 7));
            Assert.Equal(30, db.UpdateExtcredits(20001, 5, 3, 0));

            Assert.Equal(30, db.GetExtcredits(20001, 5).Extcredits3);
            Assert.Equal(7, db.GetExtcredits(20002, 5).Extcredits3);
            // Repeated reads and updates reuse the first row rather than adding one.
            Assert.Equal(row.Id, db.GetExtcredits(20001, 5).Id);
        }

        [Fact]
        public void GlobalCreditsFoldToGroupZero()
        {
            config.GlobalExtcredits = true;
            var db = Open();
            db.UpdateExtcredits(20001, 5, 1, 10);
            // With GlobalExtcredits set, both groups share one row: 10 + 5 = 15.
            Assert.Equal(15, db.UpdateExtcredits(20002, 5, 1, 5));

            var all = db.GetAllExtcredits();
            Assert.Single(all);
            // The shared row is stored under ExternalId 0.
            Assert.Equal(0, all[0].ExternalId);
            Assert.Equal(15, all[0].Extcredits1);
        }

        [Fact]
        public void DoubleUpdateMovesTwoTypesAndRefusesTheSameType()
        {
            var db = Open();
            db.UpdateExtcredits(20001, 5, 0, 100);

            // The two-type form applies both changes and returns the first type's total: type 0
            // goes 100 − 30 = 70 and type 1 goes 0 + 30 = 30.
            Assert.Equal(70, db.UpdateExtcredits(20001, 5, 0, -30, 1, 30));
            var row = db.GetExtcredits(20001, 5);
            Assert.Equal(70, row.Extcredits0);
            Assert.Equal(30, row.Extcredits1);

            // Naming the same type twice returns −1 and leaves that type at 0.
            Assert.Equal(-1, db.UpdateExtcredits(20001, 5, 2, 9, 2, 9));
            Assert.Equal(0, db.GetExtcredits(20001, 5).Extcredits2);
        }

        [Fact]
        public void RankingOrdersOneGroupByTypeAndTakesTop()
        {
            var db = Open();
            db.UpdateExtcredits(20001, 1, 2, 10);
            db.UpdateExtcredits(20001, 2, 2, 30);
            db.UpdateExtcredits(20001, 3, 2, 20);
            db.UpdateExtcredits(20002, 4, 2, 99);

            // Only group 20001 is ranked, by type 2 in descending order, and the top two are
            // taken: QQ 2 (30), then QQ 3 (20). QQ 4's 99 is in another group and is left out.
            Assert.Equal(new long[] { 2, 3 }, db.GetExtcredits(20001, 2, 2).Select(e => e.QQ));
        }

        [Fact]
        public void ClearAndCopyApplyToEveryRow()
        {
            var db = Open();
            db.UpdateExtcredits(20001, 1, 4, 10);
            db.UpdateExtcredits(20002, 2, 4, 20);

            // Both calls return the number of rows touched, two here, so type 5 ends up holding
            // the old type 4 values.
            Assert.Equal(2, db.CopyExtcredits(4, 5));
            Assert.Equal(2, db.ClearExtcredits(4));

            Assert.All(db.GetAllExtcredits(), e => Assert.Equal(0, e.Extcredits4));
            Assert.Equal(new long[] { 10, 20 }, db.GetAllExtcredits().OrderBy(e => e.QQ).Select(e => e.Extcredits5));
        }

        [Fact]
        public void DeletesRemoveTheirRows()
        {
            var db = Open();
            // Six rows: group 100, two members in 20001, and one each in 20002, 20003 and 20004.
            var kept = db.GetExtcredits(100, 1);
            db.GetExtcredits(20001, 1);
            db.GetExtcredits(20001, 2);
            db.GetExtcredits(20002, 1);
            var byId = db.GetExtcredits(20003, 1);
            db.GetExtcredits(20004, 1);

            // The expected 3 equals the rows of groups 20002, 20003 and 20004, the groups above
            // 10000 that are not in the list.
            Assert.Equal(3, db.GetExtcreditsCount(new List<long> { 20001 }));
            Assert.Equal(1, db.DeleteExtcredits(20001, 2));
            // Removes the row for group 20003 by its Id.
            Assert.Equal(1, db.DeleteExtcreditsById(new List<long> { byId.Id }));
            Assert.Equal(1, db.DeleteExtcredit(new List<long> { 20004 }));
            // Groups above 10000 that are not listed go; group 100 stays.
            Assert.Equal(1, db.DeleteExtcredits(new List<long> { 20001 }));

            // What is left is the group 100 row and member 1 of group 20001.
            Assert.Equal(new long[] { 100, 20001 }, db.GetAllExtcredits().Select(e => e.ExternalId).OrderBy(x => x));
            Assert.Equal(2, db.GetExtcreditsCount());
            Assert.Equal(kept.Id, db.GetExtcredits(100, 1).Id);
        }

        [Fact]
        public void BalanceAddsAndStampsCashTimeOnWithdrawals()
        {
            var db = Open();
            // A member with no balance gets a row starting at 0.
            var pay = db.GetQQPay(5);
            Assert.Equal(0m, pay.Money);

            Assert.Equal(10.5m, db.UpdateQQPay(5, 10.5m));
            // A deposit leaves CashTime as it was.
            Assert.Equal(pay.CashTime, db.GetQQPay(5).CashTime);

            Assert.Equal(7.5m, db.UpdateQQPay(5, -3m));
            pay = db.GetQQPay(5);
            Assert.Equal(7.5m, pay.Money);
            // A withdrawal sets CashTime to the current time; the one-minute window allows for
            // clock reads on either side.
            Assert.InRange(pay.CashTime, DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void PayIdCountsOnce()
        {
            var db = Open();
            // Returns true only the first time an id is seen; a repeat gives false, and a new id
            // gives true again.
            Assert.True(db.CheckAndSavePayId("p-1"));
            Assert.False(db.CheckAndSavePayId("p-1"));
            Assert.True(db.CheckAndSavePayId("p-2"));
        }

        [Fact]
        public void LedgerSurvivesReopen()
        {
            var db = Open();
            db.UpdateExtcredits(20001, 5, 9, 42);
            db.UpdateQQPay(5, 2.25m);
            db.CheckAndSavePayId("p-1");

            // A new RobotDb over the same file must see the credits, the balance and the saved pay
            // id.
            db = Open();
            Assert.Equal(42, db.GetExtcredits(20001, 5).Extcredits9);
            Assert.Equal(2.25m, db.GetQQPay(5).Money);
            Assert.False(db.CheckAndSavePayId("p-1"));
        }

        [Fact]
        public void RestoreDbCopiesTheDefaultFolderOnlyWhenNoDatabase()
        {
            // The folder name is used exactly as RestoreDb expects it; a fake Data.db containing
            // "x" makes it easy to see whether a copy happened.
            string defaults = Util.MapPath("./QQ/默认配置", false);
            Directory.CreateDirectory(Path.Combine(defaults, "DataBase"));
            File.WriteAllText(Path.Combine(defaults, "DataBase", "Data.db"), "x");
            try
            {
                // With no database for this number yet, RestoreDb copies the folder and returns
                // true; the file content "x" shows the copied bytes.
                Assert.True(RobotDb.RestoreDb(qq));
                Assert.Equal("x", File.ReadAllText(Util.MapPath($"./QQ/{qq}/DataBase/Data.db", false)));
                // Once the database exists, RestoreDb returns false.
                Assert.False(RobotDb.RestoreDb(qq));
            }
            finally
            {
                // Removes the default folder even when an assertion fails, so other tests never
                // see it.
                Directory.Delete(defaults, true);
            }
        }
    }
}
