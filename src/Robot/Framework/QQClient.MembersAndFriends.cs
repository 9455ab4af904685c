/*
 * Carries out group, friend and profile operations against the server, mostly by building an
 * out-packet and passing it to Send. Send blocks on the packet's reset handle until a reply is
 * attached or the timeout runs out. Several operations chain two or three packets, where a token
 * from one reply is carried by the next packet; profile edits, friend adds and deletes, offline
 * files and join answers all work this way. Lookups read User's shared Clusters, Friends and
 * Tokens lists, and some methods re-read those lists after Send, relying on reply handling to have
 * filled them. A few paths post web forms with the session cookies and User.Bkn instead, and most
 * methods report their outcome as a status string rather than throwing.
 */
using Ionic.Zip;
using Robot.Framework.Entities;
using Robot.Framework.Net;
using Robot.Framework.Packets;
using Robot.Framework.SDK;
using Robot.Framework.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;

namespace Robot.Framework
{
    public sealed partial class QQClient
    {
        /// <summary>
        /// Posts the discussion id and URL-encoded title as a form, authenticated by the session
        /// cookies, an extra domain key and User.Bkn. Returns the raw response text, or null after
        /// logging any exception.
        /// </summary>
        public string TransferDiscussionGroup(uint ClusterId, string Title)
        {
            try
            {
                string url = "https://admin.qun.qq.com/cgi-bin/qun_admin/transfer_discussion_group";
                string post = string.Format("&gn={0}&dc={1}&bkn={2}", System.Web.HttpUtility.UrlEncode(Title), ClusterId, User.Bkn);
                using (var wc = new HttpWebClient(User.Cookies))
                {
                    // Adds the domain-specific key from User.Cookie0x1d alongside the shared
                    // session cookies copied into the client.
                    wc.Cookies.Add(new Cookie() { Domain = "qun.qq.com", Name = "p_skey", Value = User.Cookie0x1d["qun.qq.com"] });
                    wc.Headers["Accept"] = "application/json, text/javascript, *; q=0.01";
                    wc.Headers["Referer"] = "http://qun.qq.com/member.html";
                    wc.Headers["X-Requested-With"] = "XMLHttpRequest";
                    // The body is UTF-8 form text starting with '&', and the response bytes are
                    // decoded as UTF-8.
                    string r = Encoding.UTF8.GetString(wc.UploadData(url, "POST", Encoding.UTF8.GetBytes(post)));
                    return r;
                }
            }
            catch (Exception e)
            {
                QQLog.Error("TransferDiscussionGroup", e);

            }
            return null;
        }

        /// <summary>
        /// Only numbers already in User.Friends can be invited. The cluster is found by its
        /// external number, and the reply is turned into a message after a wait of up to 60 s.
        /// </summary>
        public string AddMember(uint ExternalId, uint QQ)
        {
            Cluster cluster = User.Clusters.FirstOrDefault(c => c.ExternalId == ExternalId);
            if (cluster == null) return "没有找到该群";
            Friend friend = User.Friends.FirstOrDefault(t => t.QQ == QQ);
            if (friend == null) return "不是好友，不能邀请入群";
            // ClusterId is the cluster's internal id, which differs from the external number
            // callers pass in.
            ClusterSettingOutPacket outPacket = new ClusterSettingOutPacket(this) { ClusterId = cluster.ClusterId, ClusterSubCmd = ClusterSubCmd.InviteMember, QQ = QQ };
            ClusterSettingInPacket inPacket = Send(outPacket, 60000) as ClusterSettingInPacket;
            if (inPacket != null)
            {
                if (inPacket.ReplyCode == ReplyCode.OK) return "操作成功";
                else return inPacket.Message;
            }
            else return "操作失败";
        }

        /// <summary>
        /// Trims a card so its UTF-8 form stays within 101 bytes, cutting at a char boundary. For
        /// example, 40 three-byte chars: the 34-char prefix is 102 bytes, so the result keeps 33
        /// chars (99 bytes). Null, empty or whitespace input is returned unchanged.
        /// </summary>
        public string SubstringCard(string Card)
        {
            if (string.IsNullOrWhiteSpace(Card)) return Card;
            string s = Card;
            for (int i = 0; i < Card.Length; i++)
            {
                // Each pass re-encodes the whole growing prefix, and the loop stops at the first
                // prefix over the limit.
                if (Encoding.UTF8.GetByteCount(Card.Substring(0, i + 1)) > 101)
                {
                    s = Card.Substring(0, i);
                    break;
                }
            }
            return s;
        }

        /// <summary>
        /// Sets a member's group card either by web form (IsWeb) or by packet. The change is first
        /// recorded in UpdateCard with a time five seconds ahead, and that record is added before
        /// either request and stays even if the request fails.
        /// </summary>
        public bool ModifyMemberCard(uint ExternalId, uint QQ, string Card, bool IsWeb = false)
        {
            try
            {
                UpdateCard.Add(new CardUpdateRecord<uint, uint, string, DateTime>(ExternalId, QQ, Card, DateTime.Now.AddSeconds(5)));
                if (IsWeb)
                {
                    // The card is URL-encoded as UTF-8, and gc carries the external number, not
                    // the internal ClusterId.
                    string url = "http://qinfo.clt.qq.com/cgi-bin/qun_info/set_group_card", post = string.Format("u={0}&name={1}&gc={2}&bkn={3}&src=qinfo_v3", QQ, HttpUtility.UrlEncode(Card, Encoding.UTF8), ExternalId, User.Bkn);
                    using (var wc = new HttpWebClient(User.Cookies))
                    {
                        wc.Headers["Accept"] = "*";
                        wc.Headers["Content-Type"] = "application/x-www-form-urlencoded";
                        wc.Headers["Origin"] = "http://qinfo.clt.qq.com";
                        wc.Headers["X-Requested-With"] = "XMLHttpRequest";
                        wc.Headers["User-Agent"] = "Mozilla/5.0 (Windows NT 6.1; WOW64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/29.0.1547.59 QQ/8.1.17255.201 Safari/537.36";
                        wc.Headers["Referer"] = "http://qinfo.clt.qq.com/qinfo_v3/member.html";
                        wc.Headers["Accept-Encoding"] = "gzip,deflate";
                        wc.Headers["Accept-Language"] = "en-us,en";
                        string r = Encoding.UTF8.GetString(wc.UploadData(url, "POST", Encoding.UTF8.GetBytes(post)));
                        Cluster cluster = User.Clusters.FirstOrDefault(t => t.ExternalId == ExternalId);
                        if (cluster != null)
                        {
                            // LastMembersTime is refreshed whenever the cluster is known, before
                            // the response's ec is checked.
                            cluster.LastMembersTime = DateTime.Now;
                            var j = JSON.Deserialize<Dictionary<string, object>>(r);
                            // Success requires ec to be 0. The (int) unboxing cast throws if the
                            // value is not a boxed int, which lands in the catch and gives false.
                            if (j != null && j.Count > 0 && (int)j["ec"] == 0) return true;
                        }
                    }
                }
                else
                {
                    Cluster cluster = User.Clusters.FirstOrDefault(c => c.ExternalId == ExternalId);
                    if (cluster != null)
                    {
                        // The packet path needs the member in the cached members list; otherwise
                        // it returns false without sending.
                        ClusterMember member = cluster.members.FirstOrDefault(m => m.QQ == QQ);
                        if (member != null)
                        {
                            ClusterCardOutPacket outPacket = new ClusterCardOutPacket(this) { ClusterId = cluster.ClusterId, QQ = QQ, Card = Card };
                            // This reply gets only a 5 s wait, shorter than the other operations
                            // here.
                            ClusterMemberInPacket inPacket = Send(outPacket, 5000) as ClusterMemberInPacket;
                            if (inPacket != null && inPacket.ReplyCode == 0) return true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                QQLog.Error("SetGroupCard异常", e);
            }
            return false;
        }

        /// <summary>
        /// Works in two steps: x00ae with Type 7 fetches a token, then x0004 carries that token
        /// with the profile fields, unset ones passed as null. On an OK reply only NickName is
        /// copied into User; the other fields are not cached here.
        /// </summary>
        public bool ModifyQQInfo(string NickName = null, string Zipcode = null, string Address = null, string Phone = null, string Name = null, string Email = null, string HomePage = null, string Mobile = null, string Intro = null, string School = null, string EnName = null, string Guxiang = null)
        {
            x00aeOutPacket outPacket = new x00aeOutPacket(this) { Type = 7 };
            x00aeInPacket inPacket = Send(outPacket, 60000) as x00aeInPacket;
            if (inPacket != null && inPacket.Token != null)
            {
                x0004OutPacket outPacket1 = new x0004OutPacket(this) { Token = inPacket.Token, Address = Address, Email = Email, EnName = EnName, Guxiang = Guxiang, HomePage = HomePage, Intro = Intro, Mobile = Mobile, Name = Name, NickName = NickName, Phone = Phone, Zipcode = Zipcode, School = School };
                x0004InPacket inPacket1 = Send(outPacket1, 60000) as x0004InPacket;
                if (inPacket1 != null && inPacket1.ReplyCode == ReplyCode.OK)
                {
                    if (NickName != null) User.NickName = NickName;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Answers a join request using a stored Type 2 token that matches the cluster's internal
        /// id and the applicant. The token is removed from User.Tokens before any packet is sent,
        /// so a repeat call for the same request gets the token-not-found message.
        /// </summary>
        public string AgreeJoinCluster(uint ExternalId, uint QQ, bool Agree = true, string Message = "")
        {
            Cluster Cluster = User.Clusters.FirstOrDefault(c => c.ExternalId == ExternalId);
            if (Cluster == null) return "群号码错误";
            Token token = User.Tokens.FirstOrDefault(t => t.Type == 2 && t.ClusterId == Cluster.ClusterId && t.QQ == QQ);
            if (token == null) return "没有找到令牌";
            User.Tokens.Remove(token);
            if (Agree)
            {
                ClusterUpdateInPacket reply = Send(new ClusterUpdateOutPacket(this) { x08SubCommand = x0002x08SubCommand.ApproveJoin, ClusterId = Cluster.ClusterId, QQ = QQ, token = token.TokenData }, 60000) as ClusterUpdateInPacket;
                if (reply == null || reply.ReplyCode != ReplyCode.OK) return "操作失败";
                // Re-fetches the applicant's record. If nothing comes back, a placeholder holding
                // only the number is added so the event still has a member.
                ClusterMember member = GetClusterMemberInfo(Cluster.ExternalId, QQ);
                if (member == null)
                {
                    member = new ClusterMember() { QQ = QQ };
                    Cluster.members.Add(member);
                }
                // Null when this account's own member entry is not cached.
                ClusterMember admin = Cluster.members.FirstOrDefault(m => m.QQ == User.QQ);
                OnAddedToCluster(new AddedToClusterQQEventArgs() { Cluster = Cluster, ClusterMember = member, ClusterMemberAdmin = admin });
            }
            else Send(new ClusterUpdateOutPacket(this) { x08SubCommand = x0002x08SubCommand.RejectJoin, ClusterId = Cluster.ClusterId, QQ = QQ, token = token.TokenData, Message = Message }, 60000);
            // The reject branch does not inspect its reply, so once a token was found this line is
            // reached for a rejection whatever the server answered.
            return "操作成功";
        }

        /// <summary>
        /// Accepts or declines an invite by a Type 2 token matched on the external number only.
        /// Message goes through ReplaceVAL before either branch uses it.
        /// </summary>
        public string AgreeAddedToClusterInvite(uint ExternalId, bool Agree = true, string Message = "")
        {
            Message = ReplaceVAL(Message);
            Token token = User.Tokens.FirstOrDefault(t => t.Type == 2 && t.ExternalId == ExternalId);
            if (token == null) return "没有找到同意/拒绝入群邀请令牌";
            User.Tokens.Remove(token);
            if (Agree)
            {
                // The new cluster enters User.Clusters before the accept is sent and is removed
                // again only if no reply arrives in 60 s. A reply with any reply code keeps it.
                lock (User.Clusters)
                {
                    Cluster cluster = new Cluster() { ClusterId = token.ClusterId, ExternalId = token.ExternalId };
                    User.Clusters.Add(cluster);
                    ClusterUpdateOutPacket outPacket = new ClusterUpdateOutPacket(this) { x08SubCommand = x0002x08SubCommand.AcceptInvite, ClusterId = token.ClusterId, QQ = token.QQ, token = token.TokenData };
                    ClusterUpdateInPacket inPacket = Send(outPacket, 60000) as ClusterUpdateInPacket;
                    if (inPacket != null)
                    {
                        // Asks for the full cluster details once the server has acknowledged the
                        // accept, without waiting: their reply's parser takes the User.Clusters
                        // lock held here.
                        GetClusterInfo(token.ClusterId);
                    }
                    else
                    {
                        User.Clusters.Remove(cluster);
                        return "操作失败";
                    }
                }
            }
            else Send(new ClusterUpdateOutPacket(this) { x08SubCommand = x0002x08SubCommand.DeclineInvite, ClusterId = token.ClusterId, QQ = token.QQ, token = token.TokenData, Message = Message }, 60000);
            return "操作成功";
        }

        /// <summary>
        /// Asks the server for one member, then reads that member from cluster.members, so it
        /// depends on reply handling having stored it there. Returns null for an unknown cluster or
        /// a timeout.
        /// </summary>
        public ClusterMember GetClusterMemberInfo(uint ExternalId, uint QQ)
        {
            Cluster cluster = User.Clusters.FirstOrDefault(c => c.ExternalId == ExternalId);
            if (cluster != null)
            {
                ClusterMembersOutPacket outPacket = new ClusterMembersOutPacket(this) { ClusterId = cluster.ClusterId, QQ = QQ };
                if (Send(outPacket, 60000) != null) return cluster.members.FirstOrDefault(cm => cm.QQ == QQ);
            }
            return null;
        }

        /// <summary>
        /// Batch form: one request carries every listed number and waits up to 60 s, but nothing is
        /// returned; callers read cluster.members afterwards.
        /// </summary>
        public void GetClusterMemberInfo(uint ExternalId, List<uint> QQs)
        {
            Cluster cluster = User.Clusters.FirstOrDefault(c => c.ExternalId == ExternalId);
            if (cluster != null)
            {
                ClusterMembersOutPacket outPacket = new ClusterMembersOutPacket(this) { ClusterId = cluster.ClusterId, QQs = QQs };
                Send(outPacket, 60000);
            }
        }

        private string[] SplitUBB(string Message)
        {
            var s = Regex.Split(Message, @"(\[face\d+\])|(\[0x[\da-f]{6,8}\])|(\[图片\=.*?/\])|(\[声音\=.*?/\])|(\[@\d{5,11}\])|(\[@全体成员\])|(\[xml\][\s\S]*?\[/xml\])", RegexOptions.IgnoreCase);
            // Filters out null elements only; empty strings stay in the array.
            return s.ToList().Where(t => t != null).ToArray();
        }

        /// <summary>
        /// For every picture tag, sends a DownloadKey request for the name between '=' and '/]'
        /// without waiting for replies. For example, "[图片=a.jpg/]" requests "a.jpg".
        /// </summary>
        private void DownloadQQFile(string Message, uint QQ = 0)
        {
            for (Match m = Regex.Match(Message, @"\[图片\=(.*?)/\]", RegexOptions.IgnoreCase); m.Success; m = m.NextMatch())
            {
                connect.Send(new x0129OutPacket(this) { SubCommand = x0129SubCommand.DownloadKey, FileName = m.Groups[1].Value, QQ = QQ });
            }
        }

        /// <summary>
        /// Copied from User.QQ on every status change while User is set, and used to find this
        /// client in Clients.
        /// </summary>
        public uint QQ { get; private set; }


        /// <summary>
        /// Logs the change and updates User.LoginStatus. On Login it registers this instance in
        /// Clients, replacing an entry for the same number held by another instance.
        /// LoginStatusChanged is raised even when User is null.
        /// </summary>
        private void LoginStatusChange(LoginStatus LoginStatus, string Other = "")
        {
            QQLog.Write("登录状态改变：{0} {1}\r\n", LoginStatus, Other);
            if (User != null)
            {
                QQ = User.QQ;
                User.LoginStatus = LoginStatus;
                if (LoginStatus == LoginStatus.Login)
                {
                    QQClient qq = Clients.FirstOrDefault(f => f.QQ == QQ);
                    if (qq == null) Clients.Add(this);
                    else if (qq != this)
                    {
                        Clients.Remove(qq); Clients.Add(this);
                    }
                }
            }
            if (LoginStatusChanged != null) LoginStatusChanged(this, new LoginStatusChangedQQEventArgs() { LoginStatus = LoginStatus, Other = Other });
        }

        /// <summary>
        /// Sends randstr and ticket concatenated as the password to RobotServer.LoginSvnHost, and
        /// on retcode 0 forwards the returned bytes over the connection. The method returns false
        /// on every path, so the login outcome has to be read from LoginStatusChanged.
        /// </summary>
        public bool SendCaptcha(QQCaptchaResponse captresp)
        {
            LoginStatusChange(LoginStatus.Logining);
            LoginReq lr = new LoginReq() { cmd = 1, UserId = User.UserId, QQ = User.QQ, Password = captresp.randstr + captresp.ticket };
            var lresp = RobotServer.LoginSvnHost(lr);
            
            if (lresp == null)
            {
                LoginStatusChange(LoginStatus.Failed, "登录失败");
            }
            else if (lresp.retcode== 0)
            {
                connect.SendByte(lresp.buf);
            }
            else
            {
                LoginStatusChange(LoginStatus.Failed, lresp.retmsg);
            }
            
            return false;
        }

        /// <summary>
        /// Kept for callers, but it does nothing and returns false.
        /// </summary>
        [Obsolete]
        public bool SendVerifyCode(string Code)
        {
            return false;
        }

        /// <summary>
        /// Works in three steps: x00ae Type 1 yields token1, x0115 looks up the target and yields
        /// its add-friend token, and x00a8 sends both tokens with the ReplaceVAL-expanded message.
        /// The first and third waits last only 5 s each, and any timeout returns the timeout text.
        /// </summary>
        public string AddFriend(uint QQ, string Message)
        {
            Message = ReplaceVAL(Message, QQ);
            OutPacket outPacket = new x00aeOutPacket(this) { Type = 1, QQ = QQ };
            connect.Send(outPacket);
            // Waits on reset directly instead of calling Send, so the non-empty-bytes check in
            // Send is skipped.
            if (outPacket.reset.WaitOne(5000))
            {
                byte[] token1 = (outPacket.InPacket as x00aeInPacket).Token;
                OutPacket outPacket1 = new x0115OutPacket(this) { Key = QQ.ToString() };
                x0115InPacket inPacket2 = Send(outPacket1, 60000) as x0115InPacket;
                if (inPacket2 != null)
                {
                    byte[] token2 = inPacket2.Friend.AddFriendToken;
                    outPacket = new x00a8OutPacket(this) { Agree = AddFriendAuthSubCmd.NeedAuthor, QQ = QQ, x18token = token2, x20token = token1, Message = Message };
                    connect.Send(outPacket);
                    if (outPacket.reset.WaitOne(5000))
                    {
                        x00a8InPacket inPacket = outPacket.InPacket as x00a8InPacket;
                        // Reply 0 means success; any other value returns the server's message
                        // text.
                        if (inPacket.Reply == 0) return "操作成功";
                        else return inPacket.Message;
                    }
                }
            }
            return "操作超时";
        }

        /// <summary>
        /// Sends an offline file in five steps: request a key, register the file's name and MD5,
        /// upload the bytes to the returned IP, confirm with the guid, then send the guid as an
        /// offline-file message. Returns true only when that final message gets a reply. Any
        /// exception, such as an unreadable file, is logged and gives false.
        /// </summary>
        public bool SendOfflineFile(uint QQ, string File)
        {
            try
            {
                OutPacket outPacket = new x012bOutPacket(this) { SubCommand = x012bSubCommand.RequestKey, QQ = QQ };
                connect.Send(outPacket);
                if (outPacket.reset.WaitOne(10000))
                {
                    byte[] strkey = (outPacket.InPacket as x012bInPacket).Key;
                    // The whole file is loaded into memory once and used for both the MD5 and the
                    // upload.
                    byte[] fileWrite = System.IO.File.ReadAllBytes(File);
                    byte[] md5 = new System.Security.Cryptography.MD5CryptoServiceProvider().ComputeHash(fileWrite);
                    outPacket = new x012bOutPacket(this) { SubCommand = x012bSubCommand.RegisterFile, Key = strkey, File = File, md5 = md5 };
                    x012bInPacket inPacket = Send(outPacket, 60000) as x012bInPacket;
                    if (inPacket != null && inPacket.ReplyCode == 0)
                    {
                        string guid = inPacket.Guid;
                        string ip = inPacket.IP;
                        ushort port = inPacket.Port;
                        string token = inPacket.Token.ToHex();
                        OfflineFile file = new OfflineFile(User, IPAddress.Parse(ip), token, md5.ToHex(), fileWrite);
                        if (file.Upload(60000))
                        {
                            outPacket = new x012bOutPacket(this) { SubCommand = x012bSubCommand.ConfirmUpload, QQ = QQ, Guid = guid };
                            x012bInPacket inPacket1 = Send(outPacket, 60000) as x012bInPacket;
                            // The confirmation is judged by the reply text containing "成功", not by
                            // a reply code.
                            if (inPacket1 != null && inPacket1.Message.Contains("成功"))
                            {
                                NormalIM Message = new NormalIM(this) { TotalFragments = 1, FragmentSequence = 0, MessageBytes = Encoding.UTF8.GetBytes(guid) };
                                // User.MessageId supplies the id for the outgoing message.
                                uint MessageId = User.MessageId;
                                outPacket = new x00cdOutPacket(this) { Receive = QQ, MsgType = NormalIMType.OfflineFile, Message = Message, MessageId = MessageId };
                                return Send(outPacket, 60000) != null;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                QQLog.Error("SendOfflineFile", e);
            }
            return false;
        }

        /// <summary>
        /// Returns the friend list parsed from the x0061 reply, or null on timeout.
        /// </summary>
        public List<Friend> SearchFriend()
        {
            x0061InPacket x0061InPacket = Send(new x0061OutPacket(this), 60000) as x0061InPacket;
            if (x0061InPacket != null) return x0061InPacket.Friends;
            return null;
        }

        /// <summary>
        /// Carries every request-reply exchange here. It sends only when the packet serializes to a
        /// non-empty byte array, then blocks the calling thread until reset is signalled and
        /// InPacket is set, or until Timeout ms pass. Returns null for an empty packet or a
        /// timeout.
        /// </summary>
        internal InPacket Send(OutPacket outPck, int Timeout = 60000)
        {
            if (outPck.ToBytes() != null && outPck.ToBytes().Length > 0)
            {
                connect.Send(outPck);
                if (outPck.reset.WaitOne(Timeout)) return outPck.InPacket;
            }
            return null;
        }

        /// <summary>
        /// Wraps any command number and body in an UnknownOutPacket and returns the reply's raw
        /// Data, or null on timeout.
        /// </summary>
        internal byte[] SendPacket(ushort Command, byte[] data, int timeout = 60000)
        {
            UnknownOutPacket outPacket = new UnknownOutPacket(this, QQCommand.Unknown) { Cmd = Command, body = data };
            InPacket inPack = Send(outPacket, timeout);
            if (inPack != null)
            {
                return inPack.Data;
            }
            return null;
        }

        /// <summary>
        /// The cached remark changes only after an OK reply. True is returned even when the friend
        /// is not in the cache.
        /// </summary>
        public bool ModifyRemark(uint QQ, string Remark)
        {
            x003eOutPacket outPacket = new x003eOutPacket(this) { SubCommand = x003eSubCommand.MODIFY, QQ = QQ, Remark = Remark };
            x003eInPacket inPacket = Send(outPacket, 60000) as x003eInPacket;
            if (inPacket != null && inPacket.ReplyCode == ReplyCode.OK)
            {
                Friend Friend = User.Friends.FirstOrDefault(f => f.QQ == QQ);
                if (Friend != null) Friend.Remark = Remark;
                return true;
            }
            return false;
        }

        /// <summary>
        /// If the cluster lacks an x7a token, fetches one and relies on reply handling to set
        /// cluster.x7aToken, which is checked again before use. Returns title and notice joined by
        /// CRLF, or null.
        /// </summary>
        internal string GetClusterNotice(Cluster cluster)
        {
            if (cluster.x7aToken == null)
            {
                ClusterTokenOutPacket outPacket = new ClusterTokenOutPacket(this) { ClusterId = cluster.ClusterId };
                Send(outPacket, 60000);
            }
            if (cluster.x7aToken != null)
            {
                x01dcOutPacket outPacket = new x01dcOutPacket(this) { ExternalId = cluster.ExternalId, ClusterToken = cluster.x7aToken };
                x01dcInPacket inPacket = Send(outPacket, 60000) as x01dcInPacket;
                if (inPacket != null)
                {
                    return string.Format("{0}\r\n{1}", inPacket.Title, inPacket.Notice);
                }
            }
            return null;
        }

        /// <summary>
        /// Mutes a cached member for Time seconds, and 0 lifts the mute. It needs this account to
        /// be an admin or the creator, and caps Time at 30*24*3600 = 2,592,000 s. For example, Time
        /// 3600 sends a one-hour mute. Any reply counts as success.
        /// </summary>
        public string Silenced(uint ExternalId, uint QQ, uint Time)
        {
            Cluster Cluster = User.Clusters.FirstOrDefault(t => t.ExternalId == ExternalId);
            if (Cluster == null) return "群号码错误";
            ClusterMember Member = Cluster.members.FirstOrDefault(t => t.QQ == QQ);
            if (Member == null) return "QQ号码错误";
            ClusterMember Self = Cluster.members.FirstOrDefault(t => t.QQ == this.User.QQ);
            if ((Self == null || !Self.IsAdmin()) && Cluster.Creator != this.User.QQ) return "没有禁言权限";
            if (Time > 30 * 24 * 3600u) return "禁言时间错误，不能超过30天";
            InPacket inPack = Send(new ClusterQqTimeOutPacket(this) { ClusterId = Cluster.ClusterId, QQ = QQ, Time = Time }, 60000);
            if (inPack != null)
            {
                return Time == 0 ? "解除禁言成功" : "禁言成功";
            }
            return "禁言失败";
        }

        /// <summary>
        /// Turns the whole-cluster mute on or off with the same permission check as Silenced. Any
        /// reply counts as success, and the returned text is the same for both directions.
        /// </summary>
        public string SilencedALL(uint ExternalId, bool Silenced)
        {
            Cluster Cluster = User.Clusters.FirstOrDefault(t => t.ExternalId == ExternalId);
            if (Cluster == null) return "群号码错误";
            ClusterMember Self = Cluster.members.FirstOrDefault(t => t.QQ == this.User.QQ);
            if ((Self == null || !Self.IsAdmin()) && Cluster.Creator != this.User.QQ) return "没有禁言权限";
            ClusterMessageSwitchOutPacket outPacket = new ClusterMessageSwitchOutPacket(this) { ClusterId = Cluster.ClusterId, DisableAllMessage = Silenced };
            if (Send(outPacket, 60000) != null)
            {
                return "全体禁言成功";
            }
            return "全体禁言失败";
        }

        /// <summary>
        /// The cluster lookup only validates the number; the packet uses the external number,
        /// sequence and message id. Returns the reply's ret text, or "err" on timeout.
        /// </summary>
        public string Recall(uint ExternalId, uint Sequence, uint MessageId)
        {
            Cluster Cluster = User.Clusters.FirstOrDefault(t => t.ExternalId == ExternalId);
            if (Cluster == null) return "群号码错误";
            x03F7OutPacket Packet = new x03F7OutPacket(this) { ExternalId = ExternalId, SequenceNumber = Sequence, MessageId = MessageId };
            x03F7InPacket inPacket = Send(Packet, 60000) as x03F7InPacket;
            if (inPacket != null) return inPacket.ret;
            return "err";
        }

        /// <summary>
        /// Works in two steps: x00ae Type 6 yields a token, and x000a sends it with the number as a
        /// string. User.Friends is not changed here.
        /// </summary>
        public string DeleteFriend(uint QQ)
        {
            Friend Friend = User.Friends.FirstOrDefault(t => t.QQ == QQ);
            if (Friend == null) return "没有找到该好友";
            OutPacket outPacket = new x00aeOutPacket(this) { Type = 6, QQ = QQ };
            InPacket inPacket = Send(outPacket, 60000);
            if (inPacket != null)
            {
                byte[] token1 = (inPacket as x00aeInPacket).Token;
                outPacket = new x000aOutPacket(this) { Token = token1, QQ = QQ.ToString() };
                inPacket = Send(outPacket, 60000);
                if (inPacket != null && (inPacket as x000aInPacket).ReplyCode == 0)
                {
                    return "操作成功";
                }
            }
            return "操作失败";
        }

        /// <summary>
        /// Picks a random entry of Emoji.emojis and wraps it in the [0x…] tag form.
        /// </summary>
        public static string GetRandomEmoji()
        {
            return string.Format("[0x{0}]", Emoji.emojis[Util.Random.Next(Emoji.emojis.Count)]);
        }

        /// <summary>
        /// Next's upper bound is exclusive, so the index runs from 0 to 170, as in "[face42]".
        /// </summary>
        public static string GetRandomFace()
        {
            return string.Format("[face{0}]", Util.Random.Next(171));
        }
    }
}
