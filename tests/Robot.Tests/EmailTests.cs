using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Robot.Framework;
using Robot.Framework.Utils;
using Xunit;

namespace Robot.Tests
{
    public class EmailTests
    {
        /// <summary>
        /// The loopback SMTP server of one test: smtp_sink.py (Python's smtpd) on a free port,
        /// writing each message it receives to a temporary folder.
        /// </summary>
        sealed class SmtpSink : IDisposable
        {
            public readonly string Folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            public readonly int Port;
            readonly Process process;

            public SmtpSink([CallerFilePath] string source = null)
            {
                Directory.CreateDirectory(Folder);
                string script = Path.Combine(Path.GetDirectoryName(source), "smtp_sink.py");
                process = Process.Start(new ProcessStartInfo("python3", $"\"{script}\" \"{Folder}\"") { UseShellExecute = false, RedirectStandardOutput = true });
                Port = int.Parse(process.StandardOutput.ReadLine());
            }

            /// <summary>One part ("to", "subject", "body" or an attachment's name) of the n-th message.</summary>
            public string Read(int n, string part)
            {
                string dir = Path.Combine(Folder, n.ToString());
                StandIn.Until(() => Directory.Exists(dir));
                string file = Path.Combine(dir, part);
                return File.Exists(file) ? File.ReadAllText(file) : null;
            }

            public void Dispose()
            {
                process.Kill();
                process.Dispose();
                Directory.Delete(Folder, true);
            }
        }

        static QQClient Client(int port, string account = "robot@example.com", string password = "secret")
        {
            QQClient client = Program.CreateClient(10001, "password");
            client.Config.SMTP = "127.0.0.1";
            client.Config.EmailPort = port;
            client.Config.EmailAccount = account;
            client.Config.EmailPassword = password;
            client.Config.EmailNick = "Robot";
            return client;
        }

        /// <summary>
        /// A mail to anyone (with an attachment) or to the admin arrives with its subject, the body
        /// with its markup turned into HTML and the trial notice, and the attachment.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void MailArrives(bool admin)
        {
            using (var sink = new SmtpSink())
            {
                QQClient client = Client(sink.Port);
                string file = Path.Combine(sink.Folder, "报表.txt");
                File.WriteAllText(file, "附件内容");

                string result = admin
                    ? client.SendAdminEmail("每日报告", "第一行[换行]第二行")
                    : client.SendEmail("bob@example.com", "每日报告", "第一行[换行]第二行", new List<string> { file });

                Assert.Equal("True", result);
                Assert.Equal(admin ? "robot@example.com" : "bob@example.com", sink.Read(1, "to"));
                Assert.Equal("每日报告", sink.Read(1, "subject"));
                Assert.Matches(@"^第一行<br />第二行\r?\n【\[face\d+\]QQ机器人试用版，购买后去除本消息\[face\d+\]】\s*$", sink.Read(1, "body"));
                Assert.Equal(admin ? null : "附件内容", sink.Read(1, "报表.txt"));
            }
        }

        /// <summary>
        /// After a send that fails (nothing listens on the port) later sends take the System.Web.Mail
        /// route, and an attachment still arrives with the mail.
        /// </summary>
        [Fact]
        public void AttachmentArrivesAfterAFailedSend()
        {
            using (var sink = new SmtpSink())
            {
                string file = Path.Combine(sink.Folder, "report.txt");
                File.WriteAllText(file, "附件内容");
                try
                {
                    Assert.Equal("False", Client(1).SendEmail("bob@example.com", "每日报告", "正文"));
                    Assert.True(Email.IsCDO);
                    Assert.Equal("True", Client(sink.Port).SendEmail("bob@example.com", "每日报告", "正文", new List<string> { file }));
                    Assert.Equal("附件内容", sink.Read(1, "report.txt"));
                }
                finally
                {
                    Email.IsCDO = false;
                }
            }
        }

        /// <summary>Without an account or a password nothing is sent and the caller is told to set them.</summary>
        [Theory]
        [InlineData("", "secret")]
        [InlineData("robot@example.com", " ")]
        public void MissingSettingIsReported(string account, string password)
        {
            Assert.Equal("请设置邮件服务器", Client(25, account, password).SendEmail("bob@example.com", "s", "b"));
        }

        /// <summary>
        /// Without a handler the log goes to the account's daily file (a bare text keeps its braces);
        /// with LogEvent set it goes to the handler and not to the file.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void LogGoesToTheAccountFileOrTheEvent(bool hooked)
        {
            const uint qq = 3999999999;
            FieldInfo lastDay = typeof(QQLog).GetField("lastDay", BindingFlags.NonPublic | BindingFlags.Static);
            string folder = Util.MapPath($"QQ/{qq}", false);
            string file = Path.Combine(folder, "Log", DateTime.Now.ToString("yyyyMMdd") + ".log");
            var events = new List<string>();
            uint before = QQLog.QQ;
            // As in a new process: the account is set before the first write.
            lastDay.SetValue(null, 0);
            QQLog.QQ = qq;
            if (hooked) QQLog.LogEvent = (format, p) => events.Add(p.Length > 0 ? string.Format(format, p) : format);
            try
            {
                QQLog.Write("登录 {0}", qq);
                QQLog.Write("{原样}");
                QQLog.Error("发送邮件异常", new InvalidOperationException("连接被拒绝"));

                string text = hooked ? string.Join("|", events) : File.ReadAllText(file);
                Assert.Contains("登录 3999999999", text);
                Assert.Contains("发送邮件异常\r\n连接被拒绝\r\n", text);
                Assert.Contains("{原样}", text);
                Assert.Equal(!hooked, File.Exists(file));
            }
            finally
            {
                QQLog.LogEvent = null;
                QQLog.QQ = before;
                lastDay.SetValue(null, 0);
                if (Directory.Exists(folder)) Directory.Delete(folder, true);
            }
        }
    }
}
