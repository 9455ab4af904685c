/*
 * Holds the state of one logged-in robot account: its identity and password hashes, server
 * endpoint, session keys and tokens, cookies, and the friend, group and cluster lists that other
 * framework code fills. Building from a plain password hashes it with MD5 and chains to the hash
 * constructor. That constructor derives LoginHash once and sets up the collections, the timestamps
 * and the Logout status. Most setters are internal, so code inside the assembly updates the
 * session while outside callers can only read it. MessageId hands out sequence numbers under a
 * lock.
 */
using Robot.Framework.Entities;
using Robot.Framework.Packets;
using Robot.Framework.Utils;
using System;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace Robot.Framework
{
    #region QQ

    public sealed class QQUser
    {
        /// <summary>
        /// Private and parameterless; it chains through the password constructor with account 0 and
        /// an empty password, so this path also runs the full hash-constructor setup.
        /// </summary>
        QQUser()
            : this(0, "")
        {
        }

        /// <summary>
        /// The password is UTF-8 encoded and MD5-hashed before chaining, so PasswordHash holds the
        /// 16-byte digest rather than the text.
        /// </summary>
        public QQUser(uint QQ, string Password)
            : this(QQ, new MD5CryptoServiceProvider().ComputeHash(Encoding.UTF8.GetBytes(Password)))
        {
        }

        /// <summary>
        /// These are field initializers, so the lists exist before any constructor body runs.
        /// </summary>
        public List<Friend> Friends = new List<Friend>();
        public List<Cluster> Clusters = new List<Cluster>();
        public List<Subject> Subjects = new List<Subject>();
        public List<Group> FriendGroups = new List<Group>();
        public List<Group> ClusterGroups = new List<Group>();
        public List<Friend> FriendCache = new List<Friend>();
        /// <summary>
        /// Skey, PSkey and qun_Pskey all read their values from this dictionary.
        /// </summary>
        internal Dictionary<string, string> Cookie0x1d = new Dictionary<string, string>();
        internal List<Token> Tokens = new List<Token>();
        internal List<QQFileToken> QQFileTokens = new List<QQFileToken>();
        internal Guid UserId { get; set; } = Guid.NewGuid();
        public QQUser(uint QQ, byte[] passwordHash)
        {
            this.QQ = QQ;
            this.PasswordHash = passwordHash;
            // LoginHash is MD5 over the password hash, a zero uint and the account number, in the
            // form ByteBuffer writes them. It is computed only here, so setting QQ or PasswordHash
            // later leaves it out of date.
            this.LoginHash = new MD5CryptoServiceProvider().ComputeHash(new ByteBuffer().Write(passwordHash).Write(0u).Write(QQ).ToArray());
            IsUdp = true;
            ClusterCache = new List<Cluster>();
            TempSessions = new List<TempSession>();
            VerifyCodes = new List<VerifyCode>();
            TempPackets = new List<OutPacket>();
            httpconnIP = new List<IPEndPoint>();
            Signature = new Signature();
            LoginTime = DateTime.Now;
            // MinValue means no end time has been recorded; FirstTime is never assigned here and
            // keeps default(DateTime), which is also MinValue.
            EndTime = DateTime.MinValue;
            this.LoginStatus = LoginStatus.Logout;
            this.KeepAliveTime = DateTime.Now;
            this.XMLTime = DateTime.Now;
            Cookies = new CookieContainer();
        }

        public DateTime EndTime { get; internal set; }
        public DateTime FirstTime { get; internal set; }
        public string UserName { get; set; }
        public uint QQ { get; internal set; }
        public byte[] PasswordHash { get; internal set; }
        public bool IsUdp { get; set; }
        public IPEndPoint Server { get; set; }
        public DateTime KeepAliveTime { get; internal set; }
        public DateTime LoginTime { get; internal set; }
        [Obsolete]
        public DateTime XMLTime { get; set; }
        public UInt16 Header { get; set; }
        public string NickName { get; internal set; }
        public byte Age { get; set; }
        public Gender Gender { get; set; }
        public QQStatus Status { get; internal set; }
        public string StatusInfo { get; internal set; }
        public QQStatus LoginMode { get; set; }
        public LoginStatus LoginStatus { get; internal set; }
        public Signature Signature { get; internal set; }

        public List<Cluster> ClusterCache { get; set; }
        public string VerifyMessage { get; internal set; }

        public int Bkn { get; internal set; }
        public string Gtk { get; internal set; }

        public string qun_skey { get; internal set; }
        public int QunBkn { get; internal set; }
        public string QunGtk { get; internal set; }
        /// <summary>
        /// Returns an empty string when there is no qun.qq.com entry. Skey and PSkey instead index
        /// the dictionary directly and throw KeyNotFoundException until those cookies are stored.
        /// </summary>
        public string qun_Pskey => Cookie0x1d.ContainsKey("qun.qq.com") ? Cookie0x1d["qun.qq.com"] : string.Empty;
        public string qun_PskeyTest { get; internal set; }

        public byte[] ClientKey { get; set; }
        public byte[] QunKey { get; set; }
        public CookieContainer Cookies { get; internal set; }
        public string Skey => Cookie0x1d["skey"];
        public string PSkey => Cookie0x1d["p_skey"];
        public string ClientKeyStr => ClientKey.ToHex("", "{0}");
        internal byte[] LoginHash { get; set; }
        internal byte[] SessionKey { get; set; }
        internal DateTime ServerTime { get; set; }
        internal byte[] ClientIP { get; set; }
        internal UInt16 Port { get; set; }
        internal List<VerifyCode> VerifyCodes { get; set; }
        internal List<TempSession> TempSessions { get; set; }
        internal List<OutPacket> TempPackets { get; set; }
        /// <summary>
        /// Static, so one lock serializes MessageId across every QQUser instance, not only within
        /// this one.
        /// </summary>
        private static readonly object lockObj = new object();
        internal uint MessageId
        {
            get
            {
                lock (lockObj)
                {
                    // Post-increment, so the first read returns 0 and the next returns 1. Every
                    // read uses up a number, so read it once per message. Past uint.MaxValue the
                    // counter wraps to 0 in an unchecked context.
                    return this.msgId++;
                }
            }
        }
        uint msgId = 0;
        internal byte[] VerifySession { get; set; }
        internal string LoginMessage { get; set; }
        internal List<IPEndPoint> httpconnIP { get; set; }
        internal byte[] HttpConnKey { get; set; }
        internal byte[] HttpConnToken { get; set; }

        internal byte[] x001dkey1 { get; set; }
        internal byte[] x001dtoken1 { get; set; }
        internal byte[] x00d1key1 { get; set; }
        internal byte[] x00d1token1 { get; set; }
    }
    #endregion
}
