using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Robot.Framework;
using Robot.Framework.SDK;
using Xunit;

namespace Robot.Tests
{
    public class ClientTests
    {
        /// <summary>
        /// The start's path: a client built as Main builds it, pointed at a loopback UDP port, is
        /// refused by the licence service's stand-in, both on login and on a captcha answer.
        /// </summary>
        [Theory]
        [InlineData(false, 10001u)]
        [InlineData(true, 10002u)]
        public void LoginIsRefusedByTheLicenceService(bool captcha, uint qq)
        {
            using (var server = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                QQClient client = Program.CreateClient(qq, "password");
                client.User.Server = (IPEndPoint)server.Client.LocalEndPoint;
                var statuses = new List<string>();
                client.LoginStatusChanged += (s, e) => statuses.Add(e.LoginStatus + "|" + e.Other);
                try
                {
                    if (captcha) Assert.False(client.SendCaptcha(new QQCaptchaResponse { randstr = "r", ticket = "t" }));
                    else client.Login();

                    Assert.Equal(new[] { "Logining|", "Failed|授权服务不可用" }, statuses);
                    Assert.Equal(LoginStatus.Failed, client.User.LoginStatus);
                    Assert.DoesNotContain(client, QQClient.Clients);
                }
                finally
                {
                    client.Logout();
                }
            }
        }

        /// <summary>
        /// A second login of the same QQ replaces the first client in Clients.
        /// </summary>
        [Fact]
        public void LoginKeepsOneClientPerQQ()
        {
            const uint qq = 10003;
            QQClient first = Program.CreateClient(qq, "password");
            QQClient second = Program.CreateClient(qq, "password");
            MethodInfo change = typeof(QQClient).GetMethod("LoginStatusChange", BindingFlags.NonPublic | BindingFlags.Instance);

            change.Invoke(first, new object[] { LoginStatus.Login, "" });
            change.Invoke(second, new object[] { LoginStatus.Login, "" });
            change.Invoke(second, new object[] { LoginStatus.Login, "" });

            Assert.Same(second, Assert.Single(QQClient.Clients, c => c.QQ == qq));
        }
    }
}
