using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using QQServer;
using Robot.Framework;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Robot.Tests
{
    /// <summary>
    /// The QQ server stand-in for one test, and the one way tests begin behind the licence check:
    /// a client built as the start builds it, holding the session key the stand-in keeps for the
    /// account and the client address (as the login reply gives them), connected by the method
    /// Login() uses, sends the 0x00EC login request through the client's own packet path, so that
    /// the reply runs the client's own login completion.
    /// </summary>
    internal sealed class StandIn : IDisposable
    {
        public Server Server { get; }
        private readonly List<QQClient> clients = new List<QQClient>();

        static StandIn()
        {
            // Clients wait on their requests in pool threads; under Mono the pool grows slowly, so
            // a test run that blocks several of them at once would delay every later reply.
            ThreadPool.SetMinThreads(64, 64);
        }

        /// <summary>
        /// WebRequest's proxy points at this machine from the start, where nothing listens until Web()
        /// starts the web side: the web calls of a test without it are refused at once, not held in
        /// name lookups that tie up the pool threads later tests need.
        /// </summary>
        public StandIn()
        {
            Server = new Server(State.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "state.json")), 0) { Log = _ => { } }.Start();
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:80");
        }

        /// <summary>
        /// Mono's TLS trusts the PEM roots in this folder, each named by its subject hash (openssl x509
        /// -subject_hash of the stand-in's certificate, subject CN=QQServer stand-in).
        /// </summary>
        private static readonly string TrustedRoot = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".mono", "new-certs", "Trust", "bf64ebf1.0");

        /// <summary>
        /// Starts the stand-in's web side on 127.0.0.1:80, where the code fetches from the addresses
        /// the stand-in hands out, and so to the test's proxy settings for the named web hosts
        /// (WebRequest's, and https_proxy for HttpClient). For the https hosts the test trusts exactly
        /// the stand-in's certificate while it runs, as a machine trusts its own CA.
        /// </summary>
        public StandIn Web()
        {
            Server.StartHttp(80);
            Environment.SetEnvironmentVariable("https_proxy", "http://127.0.0.1:80");
            Directory.CreateDirectory(Path.GetDirectoryName(TrustedRoot));
            File.WriteAllText(TrustedRoot, "-----BEGIN CERTIFICATE-----\n" + Convert.ToBase64String(QQServer.Server.Certificate.RawData, Base64FormattingOptions.InsertLineBreaks)
                + "\n-----END CERTIFICATE-----\n");
            return this;
        }

        public QQClient Login(uint qq, Action<QQClient> beforeLogin = null)
        {
            QQClient client = Program.CreateClient(qq, "password");
            clients.Add(client);
            client.Config.Server = "127.0.0.1";
            client.User.Server = new IPEndPoint(IPAddress.Loopback, Server.Port);
            client.User.SessionKey = Server.State.Account(qq).Key;
            client.User.ClientIP = new byte[] { 127, 0, 0, 1 };
            beforeLogin?.Invoke(client);
            Assert.True(client.Connect());
            client.SendPacket(0x00EC, new byte[] { (byte)QQStatus.在线 }, 5000);
            Assert.Equal(LoginStatus.Login, client.User.LoginStatus);
            return client;
        }

        /// <summary>
        /// Waits until the condition holds (the stand-in answers on its own thread); while waiting, a
        /// condition that throws (a list still being filled) counts as not yet holding.
        /// </summary>
        public static void Until(Func<bool> condition, int milliseconds = 10000)
        {
            Func<bool> holds = () => { try { return condition(); } catch (Exception) { return false; } };
            for (int i = 0; i < milliseconds / 20 && !holds(); i++) Thread.Sleep(20);
            Assert.True(condition());
        }

        public void Dispose()
        {
            clients.ForEach(c => c.Logout());
            Server.Dispose();
            WebRequest.DefaultWebProxy = null;
            Environment.SetEnvironmentVariable("https_proxy", null);
            File.Delete(TrustedRoot);
        }
    }
}
