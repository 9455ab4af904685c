using Robot.Framework.Entities;
using Robot.Framework.Net;
using Robot.Framework.Packets;
using Robot.Framework.SDK;
using Robot.Framework.Utils;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;

namespace Robot.Framework
{
    public sealed partial class QQClient
    {
        #region 字段

        public QQUser User { get; private set; }
        public RobotConfig Config { get; set; }
        public Dapper.RobotDb db { get; private set; }
        /// <summary>
        /// Created anew by every Connect, so it is null until the first login.
        /// </summary>
        internal SocketConnection connect;
        private readonly object lockSend = new object();
        private readonly object pushLock = new object();
        internal List<NormalIM> normalIMs = new List<NormalIM>();
        internal List<ClusterIM> clusterIMs = new List<ClusterIM>();
        internal ConcurrentDictionary<uint, MessageInfo> sendMsgInfo = new ConcurrentDictionary<uint, MessageInfo>();
        /// <summary>
        /// Received group messages, kept for the recall handler to look up.
        /// </summary>
        internal List<ReceiveClusterIMQQEventArgs> ClusterIMCache = new List<ReceiveClusterIMQQEventArgs>();
        internal List<object> UpdateCard = new List<object>();
        /// <summary>
        /// One logged-in client per QQ, kept by LoginStatusChange.
        /// </summary>
        public static List<QQClient> Clients = new List<QQClient>();
        private int lastImageInterface;

        private Timer keepAliveTimer;
        private Timer clientKeyTimer;
        private Timer shieldingTimer;
        /// <summary>
        /// ClientKey刷新间隔（毫秒）
        /// </summary>
        private const long ClientKeyInterval = 30 * 60 * 1000;

        #endregion

        /// <summary>
        /// Creates the client for one account and opens that account's database. No connection is
        /// made until Login.
        /// </summary>
        public QQClient(QQUser user, RobotConfig config)
        {
            User = user;
            Config = config;
            db = new Dapper.RobotDb(user.QQ, config);
        }

        #region 事件

        public event EventHandler<AddMeFriendQQEventArgs> AddMeFriend;
        public event EventHandler<AddMeFriendNeedAuthQQEventArgs> AddMeFriendNeedAuth;
        public event EventHandler<AddMeSubjectQQEventArgs> AddMeSubject;
        public event EventHandler<AddToClusterNeedAuthQQEventArgs> AddToClusterNeedAuth;
        public event EventHandler<AddedToClusterInviteQQEventArgs> AddedToClusterInvite;
        public event EventHandler<AddedToClusterQQEventArgs> AddedToCluster;
        public event EventHandler<CardChangedQQEventArgs> CardChanged;
        public event EventHandler<ClusterAdminChangedQQEventArgs> ClusterAdminChanged;
        public event EventHandler<ClusterEventArgs> ClusterEvent;
        public event EventHandler<ClusterNoticeChangedEventArgs> ClusterNoticeChanged;
        public event EventHandler<KeepAliveQQEventArgs> KeepAlive;
        public event EventHandler<LoginStatusChangedQQEventArgs> LoginStatusChanged;
        public event EventHandler<LoginSuccessedQQEventArgs> LoginSuccessed;
        public event EventHandler<LostConnectionQQEventArgs> LostConnection;
        public event EventHandler<MemberExitClusterQQEventArgs> MemberExitCluster;
        public event EventHandler<QQPayEventArgs> QQPay;
        public event EventHandler<RecallEventArgs> RecallEvent;
        public event EventHandler<ReceiveClusterIMQQEventArgs> ReceiveClusterIM;
        public event EventHandler<ReceiveNormalIMQQEventArgs> ReceiveNormalIM;
        public event EventHandler<ReceiveSubjectIMQQEventArgs> ReceiveSubjectIM;
        public event EventHandler<ReceiveTempIMQQEventArgs> ReceiveTempIM;
        public event EventHandler<ReceiveVibrationQQEventArgs> ReceiveVibration;
        public event EventHandler<RedBagEventArgs> RedBagEvent;
        public event EventHandler<RejectJoinClusterQQEventArgs> RejectJoinCluster;
        public event EventHandler<SignatureChangedQQEventArgs> SignatureChanged;
        public event EventHandler<SilencedQQEventArgs> SilencedQQEvent;
        public event EventHandler<StatusChangedQQEventArgs> StatusChanged;
        /// <summary>
        /// The name hides the enum SDK.SystemMessage inside this class, so the code writes
        /// SDK.SystemMessage for the enum.
        /// </summary>
        public event EventHandler<SystemMessageQQEventArgs> SystemMessage;
        /// <summary>
        /// The name hides the class Entities.QQLevel inside this class.
        /// </summary>
        public event EventHandler<QQLevelQQEventArgs> QQLevel;
        public event EventHandler<VerifyImageQQEventArgs> VerifyImage;

        /// <summary>
        /// A method, not an event raiser of the usual kind, because NormalIM raises it from outside.
        /// </summary>
        internal void OnQQPay(object sender, QQPayEventArgs e)
        {
            if (QQPay != null) QQPay(sender, e);
        }

        private void OnAddedToCluster(AddedToClusterQQEventArgs e)
        {
            if (AddedToCluster != null) AddedToCluster(this, e);
        }

        private void OnReceiveNormalIM(uint QQ, string Message, DateTime SendTime, FontStyle FontStyle)
        {
            if (ReceiveNormalIM != null)
                ReceiveNormalIM(this, new ReceiveNormalIMQQEventArgs() { QQ = QQ, Message = Message, SendTime = SendTime, FontStyle = FontStyle });
        }

        /// <summary>
        /// Every group message is cached for the recall handler, whether or not a handler is
        /// attached. Past 1000 entries the older half is dropped, as with the fragment buffers.
        /// </summary>
        private void OnReceiveClusterIM(Cluster cluster, ClusterMember member, string Message, DateTime SendTime, uint Sequence, uint MessageId, FontStyle FontStyle)
        {
            ReceiveClusterIMQQEventArgs args = new ReceiveClusterIMQQEventArgs()
            {
                Cluster = cluster,
                ClusterMember = member,
                MessageId = MessageId,
                ClusterIM = new ClusterIM(this)
                {
                    ClusterId = cluster != null ? cluster.ClusterId : 0,
                    Sender = member != null ? member.QQ : 0,
                    Message = Message,
                    SendTime = SendTime,
                    Sequence = Sequence,
                    MessageId = MessageId,
                    FontStyle = FontStyle
                }
            };
            ClusterIMCache.Add(args);
            if (ClusterIMCache.Count > 1000) ClusterIMCache.RemoveRange(0, ClusterIMCache.Count / 2);
            if (ReceiveClusterIM != null) ReceiveClusterIM(this, args);
        }

        private void OnReceiveSubjectIM(uint ClusterId, uint QQ, string Message, DateTime SendTime, FontStyle FontStyle)
        {
            if (ReceiveSubjectIM != null)
                ReceiveSubjectIM(this, new ReceiveSubjectIMQQEventArgs() { ClusterId = ClusterId, QQ = QQ, Message = Message, SendTime = SendTime, FontStyle = FontStyle });
        }

        private void OnReceiveTempIM(uint ExternalId, uint QQ, string Message, DateTime SendTime, FontStyle FontStyle)
        {
            if (ReceiveTempIM != null)
                ReceiveTempIM(this, new ReceiveTempIMQQEventArgs() { ExternalId = ExternalId, QQ = QQ, Message = Message, SendTime = SendTime, FontStyle = FontStyle });
        }

        #endregion

        #region 登录

        /// <summary>
        /// Connects, then asks the login and licence service for the login request and sends what
        /// it returns. The outcome arrives through LoginStatusChanged: Failed with the service's
        /// message, or Login once the server answers 0x00EC.
        /// </summary>
        public void Login()
        {
            LoginStatusChange(LoginStatus.Logining);
            if (!Connect())
            {
                LoginStatusChange(LoginStatus.Failed, "连接服务器失败");
                return;
            }
            LoginSvnHost(new LoginReq() { cmd = 0, UserId = User.UserId, QQ = User.QQ, Password = Util.ToHex(User.PasswordHash, "", "{0}") });
        }

        /// <summary>
        /// Opens a new connection to User.Server, or, when that is not set, to Config.Server at the
        /// protocol's usual port (UDP 8000, TCP 443). Only an empty Config.Server falls back to the
        /// QQGlobal server list. Config.Protocol "TCP" selects TCP, anything else UDP.
        /// </summary>
        internal bool Connect()
        {
            try
            {
                User.IsUdp = !"TCP".Equals(Config.Protocol, StringComparison.OrdinalIgnoreCase);
                if (User.Server == null)
                {
                    string host = Config.Server;
                    if (string.IsNullOrWhiteSpace(host))
                    {
                        string[] servers = User.IsUdp ? QQGlobal.UdpServers : QQGlobal.TcpServers;
                        host = servers[Util.Random.Next(servers.Length)];
                    }
                    IPAddress ip;
                    if (!IPAddress.TryParse(host, out ip))
                        ip = Dns.GetHostAddresses(host).First(a => a.AddressFamily == AddressFamily.InterNetwork);
                    User.Server = new IPEndPoint(ip, User.IsUdp ? 8000 : 443);
                }
                if (connect != null) connect.Close();
                connect = User.IsUdp
                    ? new SocketConnection(this, AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp)
                    : new SocketConnection(this, AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                // Packets are handled in parallel; pushes (0x0017, 0x00CE) one at a time, since
                // their fragments are joined in shared lists.
                connect.ReceivePacketEvent += (sender, e) =>
                {
                    if (e.inPacket is x0017InPacket || e.inPacket is x00ceInPacket)
                        lock (pushLock) OnReceivePacket(sender as SocketConnection, e);
                    else OnReceivePacket(sender as SocketConnection, e);
                };
                connect.AgentReceive += OnAgentReceive;
                connect.SendTimeOutEvent += OnSendTimeOut;
                connect.SocketException += OnSocketException;
                return connect.Connect(User.Server);
            }
            catch (Exception ex)
            {
                QQLog.Error("连接服务器异常", ex);
            }
            return false;
        }

        /// <summary>
        /// Asks the login and licence service, as SendCaptcha does, and sends its bytes as they are.
        /// </summary>
        private void LoginSvnHost(LoginReq lr)
        {
            var lresp = RobotServer.LoginSvnHost(lr);
            if (lresp == null)
            {
                LoginStatusChange(LoginStatus.Failed, "登录失败");
            }
            else if (lresp.retcode == 0)
            {
                connect.SendByte(lresp.buf);
            }
            else
            {
                LoginStatusChange(LoginStatus.Failed, lresp.retmsg);
            }
        }

        /// <summary>
        /// Login replies (0x0825, 0x0836, 0x0828, captcha ...) are not read here: the raw frame goes
        /// to the login service, hex-encoded, with the command as cmd.
        /// </summary>
        private void OnAgentReceive(ushort cmd, byte[] data)
        {
            LoginSvnHost(new LoginReq() { cmd = cmd, UserId = User.UserId, QQ = User.QQ, Password = Util.ToHex(data, "", "{0}") });
        }

        private void OnSendTimeOut(object sender, QQEventArgs<InPacket, OutPacket> e)
        {
            QQLog.Write("发送超时：{0} {1}", e.outPacket.Command, e.outPacket.Sequence);
        }

        private void OnSocketException(Exception ex)
        {
            QQLog.Write("网络异常：{0}", ex.Message);
        }

        /// <summary>
        /// Stops the timers, closes the connection and reports Logout.
        /// </summary>
        public void Logout()
        {
            if (keepAliveTimer != null) keepAliveTimer.Dispose();
            if (clientKeyTimer != null) clientKeyTimer.Dispose();
            if (shieldingTimer != null) shieldingTimer.Dispose();
            keepAliveTimer = clientKeyTimer = shieldingTimer = null;
            if (connect != null) connect.Close();
            LoginStatusChange(LoginStatus.Logout);
        }

        /// <summary>
        /// Sends the 0x0058 keep-alive every QQ_INTERVAL_KEEP_ALIVE, the first one interval after
        /// login. The reply is checked against EndTime in OnReceivePacket.
        /// </summary>
        private void StartKeepAlive()
        {
            if (keepAliveTimer != null) keepAliveTimer.Dispose();
            keepAliveTimer = new Timer(o =>
            {
                try
                {
                    connect.Send(new x0058OutPacket(this));
                }
                catch (Exception ex)
                {
                    QQLog.Error("心跳异常", ex);
                }
            }, null, QQGlobal.QQ_INTERVAL_KEEP_ALIVE, QQGlobal.QQ_INTERVAL_KEEP_ALIVE);
        }

        /// <summary>
        /// Asks for the client key (x001d 0x11) at once and then every ClientKeyInterval; each new
        /// key is turned into web cookies (skey, Bkn, Gtk) by GetCookies.
        /// </summary>
        private void StartClientKey()
        {
            if (clientKeyTimer != null) clientKeyTimer.Dispose();
            clientKeyTimer = new Timer(o =>
            {
                try
                {
                    if (Send(new x001dOutPacket(this) { SendData = new byte[] { 0x11 } }, 60000) != null)
                        GetCookies();
                }
                catch (Exception ex)
                {
                    QQLog.Error("ClientKey更新异常", ex);
                }
            }, null, 0, ClientKeyInterval);
        }

        /// <summary>
        /// Sends the group ping (0x0002 sub 0x36) every keep-alive interval.
        /// </summary>
        private void StartShieldingTest()
        {
            if (shieldingTimer != null) shieldingTimer.Dispose();
            shieldingTimer = new Timer(o =>
            {
                try
                {
                    connect.Send(new ClusterPingOutPacket(this));
                }
                catch (Exception ex)
                {
                    QQLog.Error("群测试心跳异常", ex);
                }
            }, null, QQGlobal.QQ_INTERVAL_KEEP_ALIVE, QQGlobal.QQ_INTERVAL_KEEP_ALIVE);
        }

        /// <summary>
        /// Asks for the HttpConn key and token (x001d 0x26) and for skey, p_skey and the web
        /// cookies (x001d 0x33). The 0x33 reply starts GetAllSubjects, which needs the HttpConn key.
        /// </summary>
        private void UpdateCookie()
        {
            connect.Send(new x001dOutPacket(this) { SendData = new byte[] { 0x26 } });
            connect.Send(new x001dOutPacket(this) { SendData = new byte[] { 0x33 } });
        }

        #endregion

        #region 消息

        /// <summary>
        /// 发送好友消息
        /// </summary>
        /// <param name="QQ">好友QQ</param>
        /// <param name="Message">消息</param>
        /// <param name="FontStyle">字体样式,传null使用默认的字体样式</param>
        /// <param name="IsReplace">是否替换特殊变量</param>
        /// <returns>返回发送结果</returns>
        public string SendMessage(uint QQ, string Message, FontStyle FontStyle = null, bool IsReplace = true)
        {
            try
            {
                if (QQ == 0 || string.IsNullOrWhiteSpace(Message))
                {
                    return "禁止发送空消息";
                }

                if (!Config.SendQQMessage) return "禁止发送QQ消息";

                if (Config.SleepTime.Contains(DateTime.Now.Hour))
                {
                    return "当前设置为不发消息时间，如需发送消息，请进入机器人设置页修改“不发消息时间”";
                }

                if (Config.StartSleep > 0 && User.LoginTime.AddSeconds(Config.StartSleep) > DateTime.Now)
                {
                    return string.Format("启动休眠{0}秒", Config.StartSleep);
                }

                //============================
                //发送前休眠
                //============================
                if (Config.QueueSend > 0)
                {
                    lock (lockSend)
                    {
                        Thread.Sleep(Config.QueueSend);
                    }
                }

                //============================
                //替换特殊变量
                //============================
                if (IsReplace) Message = ReplaceVAL(Message, QQ);

                bool IsGBK = false;
                List<byte[]> Fragments;

                if (Message.TrimStart().StartsWith("<?xml") && Message.TrimEnd().EndsWith("</msg>"))
                {
                    Fragments = ClusterIM.GetXMLFragments(Message);
                }
                else if (Message.TrimStart().StartsWith("{") && Message.TrimEnd().EndsWith("}"))
                {
                    Fragments = ClusterIM.GetJSONFragments(Message);
                }
                else
                {
                    Message = TallenorAd(Message);
                    string[] Message_Split = SplitUBB(Message);
                    Fragments = NormalIM.GetFragments(this, Message_Split, QQ, out IsGBK);
                }

                // One message id for all fragments of this message.
                uint MessageId = User.MessageId;

                //============================
                //发送
                //============================
                for (byte i = 0; i < Fragments.Count; i++)
                {
                    NormalIM Msg = new NormalIM(this)
                    {
                        TotalFragments = (byte)Fragments.Count,
                        FragmentSequence = i,
                        MessageBytes = Fragments[i],
                        FontStyle = FontStyle
                    };

                    x00cdOutPacket p = new x00cdOutPacket(this)
                    {
                        Receive = QQ,
                        MsgType = NormalIMType.TEXT,
                        Message = Msg,
                        MessageId = MessageId,
                        FontStyle = FontStyle
                    };

                    connect.Send(p);
                }

                return "操作成功";
            }
            catch (Exception e)
            {
                QQLog.Error("发送QQ消息", e);
            }
            return "发送失败";
        }

        /// <summary>
        /// Sends a voice file to a friend through the offline-file path. Uri is an http(s) address
        /// (downloaded to the Temp folder first), an absolute path, or a name in the Audio folder.
        /// Returns false when voice sending is switched off or any step fails.
        /// </summary>
        public bool SendAudio(uint QQ, string Uri)
        {
            try
            {
                if (!Config.SendAudio || string.IsNullOrWhiteSpace(Uri)) return false;
                string file;
                if (Uri.StartsWith("http://", StringComparison.InvariantCultureIgnoreCase) || Uri.StartsWith("https://", StringComparison.InvariantCultureIgnoreCase))
                {
                    file = Path.Combine(Util.MapPath("Temp", true), Path.GetFileName(Uri.Split('?')[0]));
                    new HttpWebClient().DownloadFile(Uri, file);
                }
                else if (Path.IsPathRooted(Uri))
                    file = Uri;
                else
                    file = Path.GetFullPath(Path.Combine(Util.MapPath("Audio", true), Uri));
                return SendOfflineFile(QQ, file);
            }
            catch (Exception e)
            {
                QQLog.Error("发送QQ语音", e);
            }
            return false;
        }

        /// <summary>
        /// Sends a "like" (x03e3 profile request for QQ) Count times, waiting up to 5 seconds for
        /// each reply. Returns false at the first missing reply.
        /// </summary>
        public bool Favorite(uint QQ, int Count)
        {
            for (int i = 0; i < Count; i++)
            {
                if (Send(new x03e3OutPacket(this) { QQ = QQ }, 5000) == null) return false;
            }
            return true;
        }

        /// <summary>
        /// Gets the sigT that a temporary session with a stranger needs, from the web chat link
        /// page http://wpa.qq.com/msgrd?v=3&amp;uin={QQ}&amp;site=qq&amp;menu=yes, which carries
        /// it as "sigT=&lt;hex&gt;". Returns null when the page has none.
        /// </summary>
        private string GetSigT(uint QQ)
        {
            try
            {
                using (var wc = new HttpWebClient(User.Cookies))
                {
                    string r = Encoding.UTF8.GetString(wc.DownloadData(string.Format("http://wpa.qq.com/msgrd?v=3&uin={0}&site=qq&menu=yes", QQ)));
                    Match m = Regex.Match(r, @"sigT=([0-9a-fA-F]+)");
                    if (m.Success) return m.Groups[1].Value;
                }
            }
            catch (Exception e)
            {
                QQLog.Error("GetSigT", e);
            }
            return null;
        }

        #endregion

        #region 群

        public Cluster GetClusterInfo(uint ClusterId, int Timeout = 0)
        {
            return GetClusterInfo(ClusterId, 0, Timeout);
        }

        /// <summary>
        /// Requests group info and members (0x0002 sub 0x72) from the cursor Next. A Timeout of 0
        /// or less only sends, and returns the group as known now (or null); otherwise the group
        /// from the reply is returned, or null on timeout. Further pages are asked for by the 0x72
        /// handler.
        /// </summary>
        public Cluster GetClusterInfo(uint ClusterId, uint Next, int Timeout)
        {
            ClusterMembersListOutPacket p = new ClusterMembersListOutPacket(this) { ClusterId = ClusterId, Next = Next };
            if (Timeout > 0)
            {
                ClusterMembersListInPacket inPacket = Send(p, Timeout) as ClusterMembersListInPacket;
                return inPacket != null ? inPacket.cluster : null;
            }
            connect.Send(p);
            return User.Clusters.FirstOrDefault(c => c.ClusterId == ClusterId);
        }

        /// <summary>
        /// Fills member details of a known group from the web member search:
        /// POST http://qun.qq.com/cgi-bin/qun_mgr/search_group_members with gc, st, end (40 per
        /// page), sort=0 and bkn, giving JSON {ec, count, mems:[{uin, nick, card, g, join_time,
        /// last_speak_time, qage, lv:{point, level}}]}. Members not in the local list are skipped.
        /// </summary>
        public void SearchGroupMembers(uint ExternalId)
        {
            try
            {
                Cluster cluster = User.Clusters.FirstOrDefault(c => c.ExternalId == ExternalId);
                if (cluster == null || cluster.members == null) return;
                for (int st = 0; ; st += 40)
                {
                    var j = WebPost("http://qun.qq.com/cgi-bin/qun_mgr/search_group_members",
                        string.Format("gc={0}&st={1}&end={2}&sort=0&bkn={3}", ExternalId, st, st + 39, User.Bkn),
                        "http://qun.qq.com/member.html");
                    if (j == null || !j.ContainsKey("ec") || Convert.ToInt32(j["ec"]) != 0 || !j.ContainsKey("mems")) return;
                    var mems = (j["mems"] as IEnumerable ?? new object[0]).OfType<Dictionary<string, object>>().ToList();
                    foreach (var mem in mems)
                    {
                        uint qq = Convert.ToUInt32(mem["uin"]);
                        ClusterMember member = cluster.members.FirstOrDefault(m => m.QQ == qq);
                        if (member == null) continue;
                        if (mem.ContainsKey("nick")) member.Nick = HttpUtility.HtmlDecode(Convert.ToString(mem["nick"]));
                        if (mem.ContainsKey("card")) member.Card = HttpUtility.HtmlDecode(Convert.ToString(mem["card"]));
                        if (mem.ContainsKey("g")) member.Gender = (Gender)Convert.ToByte(mem["g"]);
                        if (mem.ContainsKey("join_time")) member.JoinTime = Util.GetDateTime(Convert.ToInt32(mem["join_time"]));
                        if (mem.ContainsKey("last_speak_time")) member.LastTime = Util.GetDateTime(Convert.ToInt32(mem["last_speak_time"]));
                        if (mem.ContainsKey("qage")) member.QAge = Convert.ToInt32(mem["qage"]);
                        var lv = mem.ContainsKey("lv") ? mem["lv"] as Dictionary<string, object> : null;
                        if (lv != null)
                        {
                            if (lv.ContainsKey("point")) member.Points = Convert.ToInt32(lv["point"]);
                            if (lv.ContainsKey("level")) member.Level = Convert.ToInt32(lv["level"]);
                        }
                    }
                    cluster.LastMembersTime = DateTime.Now;
                    if (mems.Count < 40) return;
                }
            }
            catch (Exception e)
            {
                QQLog.Error("SearchGroupMembers", e);
            }
        }

        /// <summary>
        /// Fills the level names of a known group (used by [等级]) from the web group info:
        /// POST http://qinfo.clt.qq.com/cgi-bin/qun_info/get_group_info_all with gc, bkn and
        /// src=qinfo_v3, giving JSON {ec, gName, levelname:{"1":"潜水", ...}}. An empty group name
        /// is filled from gName.
        /// </summary>
        public void GetGroupInfoEn(uint ExternalId)
        {
            try
            {
                Cluster cluster = User.Clusters.FirstOrDefault(c => c.ExternalId == ExternalId);
                if (cluster == null) return;
                var j = WebPost("http://qinfo.clt.qq.com/cgi-bin/qun_info/get_group_info_all",
                    string.Format("gc={0}&bkn={1}&src=qinfo_v3", ExternalId, User.Bkn),
                    "http://qinfo.clt.qq.com/qinfo_v3/member.html");
                if (j == null || !j.ContainsKey("ec") || Convert.ToInt32(j["ec"]) != 0) return;
                var levelname = j.ContainsKey("levelname") ? j["levelname"] as Dictionary<string, object> : null;
                if (levelname != null)
                    cluster.levelname = levelname.ToDictionary(t => t.Key, t => HttpUtility.HtmlDecode(Convert.ToString(t.Value)));
                if (string.IsNullOrEmpty(cluster.Name) && j.ContainsKey("gName"))
                    cluster.Name = HttpUtility.HtmlDecode(Convert.ToString(j["gName"]));
            }
            catch (Exception e)
            {
                QQLog.Error("GetGroupInfoEn", e);
            }
        }

        /// <summary>
        /// Reads the group system message page (join requests and invitations):
        /// GET http://web.qun.qq.com/cgi-bin/sys_msg/getmsg?ver=5761&amp;filter=0&amp;ep=0&amp;bkn={Bkn}
        /// with the account's cookies. Each message is one &lt;dl&gt; element whose attributes
        /// carry it: data-seq, data-type, data-uin, data-nick, data-head, data-gc, data-gn,
        /// data-msg, data-inviter, data-inviternick, data-op (the admin who handled it) and
        /// data-black ("1" or "0"). Returns null when the page cannot be read.
        /// </summary>
        public List<QunSysMsg> GetQunSysMsg()
        {
            try
            {
                using (var wc = new HttpWebClient(User.Cookies))
                {
                    wc.Headers["Referer"] = "http://web.qun.qq.com/";
                    string r = Encoding.UTF8.GetString(wc.DownloadData(string.Format("http://web.qun.qq.com/cgi-bin/sys_msg/getmsg?ver=5761&filter=0&ep=0&bkn={0}", User.Bkn)));
                    List<QunSysMsg> list = new List<QunSysMsg>();
                    foreach (Match dl in Regex.Matches(r, @"<dl\b([^>]*)>", RegexOptions.IgnoreCase))
                    {
                        Dictionary<string, string> a = new Dictionary<string, string>();
                        foreach (Match m in Regex.Matches(dl.Groups[1].Value, @"data-([\w-]+)\s*=\s*""([^""]*)"""))
                            a[m.Groups[1].Value.ToLower()] = HttpUtility.HtmlDecode(m.Groups[2].Value);
                        if (!a.ContainsKey("seq")) continue;
                        list.Add(new QunSysMsg()
                        {
                            seq = a["seq"],
                            type = ToInt(a, "type"),
                            QQ = (uint)ToLong(a, "uin"),
                            QQNick = a.ContainsKey("nick") ? a["nick"] : null,
                            QQHead = a.ContainsKey("head") ? a["head"] : null,
                            ExternalId = (uint)ToLong(a, "gc"),
                            QunName = a.ContainsKey("gn") ? a["gn"] : null,
                            AddMsg = a.ContainsKey("msg") ? a["msg"] : null,
                            InviterQQ = (uint)ToLong(a, "inviter"),
                            InviterNick = a.ContainsKey("inviternick") ? a["inviternick"] : null,
                            OpQQ = (uint)ToLong(a, "op"),
                            Black = a.ContainsKey("black") ? a["black"] == "1" : (bool?)null
                        });
                    }
                    return list;
                }
            }
            catch (Exception e)
            {
                QQLog.Error("GetQunSysMsg", e);
            }
            return null;
        }

        private static int ToInt(Dictionary<string, string> a, string key)
        {
            int v;
            return a.ContainsKey(key) && int.TryParse(a[key], out v) ? v : 0;
        }

        private static long ToLong(Dictionary<string, string> a, string key)
        {
            long v;
            return a.ContainsKey(key) && long.TryParse(a[key], out v) ? v : 0;
        }

        /// <summary>
        /// Posts a form with the account's cookies and reads the JSON reply; null when it cannot be
        /// read.
        /// </summary>
        private Dictionary<string, object> WebPost(string url, string post, string referer)
        {
            using (var wc = new HttpWebClient(User.Cookies))
            {
                wc.Headers["Content-Type"] = "application/x-www-form-urlencoded";
                wc.Headers["X-Requested-With"] = "XMLHttpRequest";
                wc.Headers["Referer"] = referer;
                string r = Encoding.UTF8.GetString(wc.UploadData(url, "POST", Encoding.UTF8.GetBytes(post)));
                return JSON.Deserialize<Dictionary<string, object>>(r);
            }
        }

        /// <summary>
        /// 踢出群成员
        /// The PC protocol (0x0002 sub 0x02, setting 0x05 with the Black flag) is used unless Web is
        /// set and Config.RemoveMemberPC is off; the web path posts gc, ul, flag (1 = black) and
        /// bkn to http://qun.qq.com/cgi-bin/qun_mgr/delete_group_member and reads JSON ec.
        /// </summary>
        /// <param name="ExternalId">群号</param>
        /// <param name="QQ">成员QQ</param>
        /// <param name="Black">不再接受此人加群申请</param>
        /// <param name="Web">使用web协议</param>
        /// <returns>返回操作结果</returns>
        public string RemoveMember(uint ExternalId, uint QQ, bool Black, bool Web)
        {
            Cluster cluster = User.Clusters.FirstOrDefault(c => c.ExternalId == ExternalId);
            if (cluster == null) return "没有找到该群";
            if (Web && !Config.RemoveMemberPC)
            {
                try
                {
                    var j = WebPost("http://qun.qq.com/cgi-bin/qun_mgr/delete_group_member",
                        string.Format("gc={0}&ul={1}&flag={2}&bkn={3}", ExternalId, QQ, Black ? 1 : 0, User.Bkn),
                        "http://qun.qq.com/member.html");
                    if (j != null && j.ContainsKey("ec") && Convert.ToInt32(j["ec"]) == 0) return "操作成功";
                }
                catch (Exception e)
                {
                    QQLog.Error("RemoveMember", e);
                }
                return "操作失败";
            }
            ClusterSettingOutPacket outPacket = new ClusterSettingOutPacket(this) { ClusterId = cluster.ClusterId, ClusterSubCmd = ClusterSubCmd.RemoveMember, QQ = QQ, Black = Black };
            ClusterSettingInPacket inPacket = Send(outPacket, 60000) as ClusterSettingInPacket;
            if (inPacket != null)
            {
                if (inPacket.ReplyCode == ReplyCode.OK) return "操作成功";
                else return inPacket.Message;
            }
            else return "操作失败";
        }

        /// <summary>
        /// Name known locally for a QQ: a friend's nickname, a cached profile, or a non-empty group
        /// nickname from any known group; null when none is known.
        /// </summary>
        private string GetNameCache(uint QQ)
        {
            Friend friend = User.Friends.FirstOrDefault(f => f.QQ == QQ && !string.IsNullOrEmpty(f.NickName))
                ?? User.FriendCache.FirstOrDefault(f => f.QQ == QQ && !string.IsNullOrEmpty(f.NickName));
            if (friend != null) return friend.NickName;
            ClusterMember member = User.Clusters.Where(c => c.members != null).SelectMany(c => c.members).FirstOrDefault(m => m.QQ == QQ && !string.IsNullOrEmpty(m.Nick));
            return member != null ? member.Nick : null;
        }

        #endregion

        #region web

        /// <summary>
        /// bkn for qq.com web calls: hash = 5381, then hash += (hash &lt;&lt; 5) + c for each character,
        /// masked to 31 bits.
        /// </summary>
        private static int GetBkn(string skey)
        {
            int hash = 5381;
            foreach (char c in skey)
                hash += (hash << 5) + c;
            return hash & 0x7fffffff;
        }

        /// <summary>
        /// g_tk: the same hash as GetBkn, as text.
        /// </summary>
        private static string GetGtk(string skey)
        {
            return GetBkn(skey).ToString();
        }

        #endregion
    }
}
