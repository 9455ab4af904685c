using Robot.Framework;
using Robot.Framework.SDK;
using Robot.Framework.Utils;
using System;
using System.Threading;

namespace Robot
{
    internal static class Program
    {
        /// <summary>
        /// Robot &lt;QQ&gt; &lt;密码&gt;: logs the account in, writing the log and each login status to the
        /// console. Once logged in it runs until Enter is pressed.
        /// </summary>
        private static void Main(string[] args)
        {
            uint qq;
            if (args.Length < 2 || !uint.TryParse(args[0], out qq))
            {
                Console.WriteLine("用法：Robot <QQ> <密码>");
                return;
            }
            QQLog.LogEvent = (format, p) => Console.WriteLine(p != null && p.Length > 0 ? string.Format(format, p) : format);
            QQClient client = CreateClient(qq, args[1]);
            client.LoginStatusChanged += (s, e) => Console.WriteLine("登录状态：{0} {1}", e.LoginStatus, e.Other);
            client.Login();
            // The server's answer may come later than Login returns.
            for (int i = 0; i < 300 && client.User.LoginStatus == LoginStatus.Logining; i++) Thread.Sleep(100);
            if (client.User.LoginStatus == LoginStatus.Login)
            {
                Console.ReadLine();
                client.Logout();
            }
        }

        /// <summary>
        /// The account, its settings and the client, as the start builds them.
        /// </summary>
        internal static QQClient CreateClient(uint qq, string password)
        {
            return new QQClient(new QQUser(qq, password), PluginConfig.Load<RobotConfig>(qq));
        }
    }
}
