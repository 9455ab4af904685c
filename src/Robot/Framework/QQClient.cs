/*
 * Handles each packet passed to OnReceivePacket by switching on its command and, for several
 * commands, on a subcommand or message type. Most branches do one of three things: update the
 * shared User state (friends, clusters and their members, tokens, file tokens), raise one of the
 * client's events, or send the next request of a paged exchange. One reply therefore drives the
 * next. The 0x00EC login reply sends the 0x003E friend request and the 0x0134 cluster request;
 * 0x003E pages until NextQQ is 0 and then asks 0x0027, whose last page sends 0x0126 batches; the
 * last 0x0134 page fans out into member and signature requests. Split messages wait in the
 * normalIMs and clusterIMs lists until every fragment is present. After the switch the paired
 * request, if any, has Set called on its reset, and IsPathInDirectory guards the two branches that
 * write received file names to disk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Robot.Framework.Packets;
using Robot.Framework.Entities;
using Robot.Framework.Utils;
using Robot.Framework.SDK;
using System.Threading;
using Robot.Framework.Net;
using System.IO;
using Robot.Framework.HTTPCONN;

namespace Robot.Framework
{
    /// <summary>
    /// QQ客户端
    /// </summary>
    public sealed partial class QQClient
    {
        #region 私有方法

        /// <summary>
        /// Called with a reply and, in e.outPacket, the request it answers, which may be null; the
        /// connection is used to send follow-up requests. Handlers run on the caller's thread, and
        /// several call Thread.Sleep between sends, so a long member or friend list holds this
        /// method for the pause multiplied by the number of batches.
        /// </summary>
        private void OnReceivePacket(SocketConnection connect, QQEventArgs<InPacket, OutPacket> e)
        {
            // One try covers the whole dispatch. An exception from any handler is logged by the
            // catch at the bottom, which also means the reset.Set after the switch is not reached
            // for that packet.
            try
            {
                // Each case casts e.inPacket with as to the packet class for its command, and most
                // use the result without a null check, so they depend on Command and the runtime
                // type agreeing; only a few cases test for null.
                switch (e.inPacket.Command)
                {
                    case QQCommand.Command00AE:
                        #region in
                        {
                            x00aeInPacket inPck = e.inPacket as x00aeInPacket;
                            x00aeOutPacket outPck = e.outPacket as x00aeOutPacket;
                            // Drops every stored token whose type matches the reply's Type.
                            // Nothing is added here, so User.Tokens holds no entry of that type
                            // until other code adds one.
                            User.Tokens.RemoveAll(t => t.Type == inPck.Type);
                        }
                        #endregion
                        break;
                    // A 0x0129 reply either hands out an upload token, which is stored for later
                    // use, or a download key, which is used at once to fetch the file into the
                    // Image folder.
                    case QQCommand.Command0129: //QQ文件传送
                        #region in
                        {
                            x0129InPacket inPck = e.inPacket as x0129InPacket;
                            x0129OutPacket outPck = e.outPacket as x0129OutPacket;
                            // Only UploadToken and DownloadKey are handled; any other subcommand
                            // does nothing and goes on to the reset after the switch.
                            switch (inPck.SubCommand)
                            {
                                case x0129SubCommand.UploadToken:
                                    // Tokens are keyed by the target QQ and by the request's md5
                                    // bytes turned to text with Util.ToHex. A repeated reply for
                                    // the same file finds the stored entry and keeps it, so the
                                    // first server IP, file token and upload key stay in place.
                                    QQFileToken fileToken = User.QQFileTokens.FirstOrDefault(t => t.QQ == outPck.QQ && t.FileMd5 == Util.ToHex(outPck.md5, string.Empty, "{0}"));
                                    if (fileToken == null)
                                    {
                                        // The file name and md5 come from the request, while
                                        // server, token and upload key come from the reply, so
                                        // this subcommand needs both packets.
                                        fileToken = new QQFileToken()
                                        {
                                            FileName = outPck.FileName,
                                            QQ = outPck.QQ,
                                            FileMd5 = Util.ToHex(outPck.md5, string.Empty, "{0}"),
                                            ServerIP = inPck.ServerIP,
                                            FileToken = inPck.FileToken,
                                            UploadKey = inPck.UploadKey
                                        };
                                        User.QQFileTokens.Add(fileToken);
                                    }
                                    break;
                                case x0129SubCommand.DownloadKey:
                                    try
                                    {
                                        // The download key is turned to text with the same
                                        // Util.ToHex call used for md5 values and placed in the
                                        // rkey query parameter. The host is the server IP from the
                                        // reply, so the bytes saved are whatever that host
                                        // returns.
                                        string rkey = Util.ToHex(inPck.DownloadKey, string.Empty, "{0}");
                                        HttpWebClient httpWC = new HttpWebClient();
                                        byte[] data = httpWC.DownloadData(string.Format("http://{0}/?ver=4789&rkey={1}", inPck.ServerIP, rkey));
                                        // The save folder comes from Util.MapPath with the Image
                                        // folder name and true; the file name is the one carried
                                        // in the request packet.
                                        string saveDir = Util.MapPath("Image", true);
                                        string savePath = Path.Combine(saveDir, outPck.FileName);
                                        // Path.Combine returns the second argument unchanged when
                                        // it is rooted, and a name with .. segments can climb out
                                        // of the folder, so the full path is checked against the
                                        // save folder first. Example: FileName ../a.png resolves
                                        // outside Image, the check is false and nothing is
                                        // written. An existing file is never overwritten; the
                                        // download has already happened either way.
                                        if (IsPathInDirectory(saveDir, savePath) && !File.Exists(savePath))
                                            File.WriteAllBytes(savePath, data);
                                    }
                                    catch (Exception ex)
                                    {
                                        // Catching here stops a failed download or write from
                                        // reaching the outer catch, so the break is taken and the
                                        // request's reset is still set after the switch.
                                        QQLog.Error("QQ文件下载失败", ex);
                                    }
                                    break;
                            }
                        }
                        #endregion
                        break;
                    case QQCommand.Command001D:
                        #region in
                        {
                            x001dInPacket inPck = e.inPacket as x001dInPacket;
                            // Subjects are fetched only once the x001D cookie holds an skey and
                            // the HttpConn key (sub 0x26) is known; replies are handled in parallel.
                            if (User.Cookie0x1d.ContainsKey("skey") && User.HttpConnKey != null)
                            {
                                GetAllSubjects();
                            }
                        }
                        #endregion
                        break;
                    case QQCommand.Command0134:
                        #region in
                        {
                            x0134InPacket inPck = e.inPacket as x0134InPacket;
                            // The cluster list arrives in pages. While Finished is false, the next
                            // request starts at the previous offset plus the count in this page.
                            // Example: Offset 0 with MemberCount 40 asks for offset 40. The sum is
                            // cast to ushort, so it wraps past 65535.
                            if (!inPck.Finished)
                                connect.Send(new x0134OutPacket(this) { Offset = (ushort)(inPck.Offset + inPck.MemberCount) });
                            else
                            {
                                User.Clusters.ForEach((cluster) =>
                                {
                                    #region 查找群成员信息
                                    // This runs once, after the last page, over every cluster in
                                    // User.Clusters, and skips clusters with ExternalId of 10000
                                    // or less. A cluster whose member list is null or has fewer
                                    // than 30 entries gets its list created or emptied. That same
                                    // list object is then handed to ClusterMembersOutPacket,
                                    // followed by 0x0391 and GetClusterInfo. Example: a cluster
                                    // with 12 cached members is cleared to 0 and requested again,
                                    // while one with 30 or more keeps its list.
                                    if (cluster.ExternalId > 10000)
                                    {
                                        //群成员少于30个,直接查询群成员详细信息
                                        if (cluster.members == null || cluster.members.Count < 30)
                                        {
                                            if (cluster.members == null)
                                                cluster.members = new List<ClusterMember>();
                                            else cluster.members.Clear();
                                            connect.Send(new ClusterMembersOutPacket(this) { ClusterId = cluster.ClusterId, Members = cluster.members });
                                            connect.Send(new x0391OutPacket(this) { ExternalId = cluster.ExternalId });
                                            // The creator and the member roles come only with the group info (0x72).
                                            GetClusterInfo(cluster.ClusterId);
                                        }
                                        else if (cluster.members != null)
                                        {
                                            // Larger clusters are not requested again here. Each
                                            // cached member's Nick is replaced by the GetNameCache
                                            // value for that QQ, whatever it held before.
                                            cluster.members.ForEach((member) =>
                                            {
                                                member.Nick = GetNameCache(member.QQ);
                                            });
                                        }

                                    }
                                    #endregion
                                });
                                //请求获得个性签序列
                                List<uint> QQList = new List<uint> { User.QQ };
                                // The own account's signature is requested on its own, before any
                                // friend batch.
                                GetSignature(QQList);

                                //请求好友个性签名
                                for (int i = 0; i < User.Friends.Count; i += 10)
                                {
                                    // Friends are asked in batches of at most 10, sorted by QQ so
                                    // each Skip window follows on from the previous one. Example:
                                    // 23 friends give i = 0, 10 and 20, and batches of 10, 10 and
                                    // 3.
                                    List<uint> FriendQQs = new List<uint>();
                                    User.Friends.OrderBy(td => td.QQ).Skip(i).Take(User.Friends.Count - i > 10 ? 10 : User.Friends.Count - i).ToList().ForEach(tf => FriendQQs.Add(tf.QQ));
                                    GetSignature(FriendQQs);
                                }
                            }
                        }
                        #endregion
                        break;
                    case QQCommand.Command00EC:
                        #region in
                        {
                            // 0x00EC marks the end of login. The status change and LoginSuccessed
                            // come first, then protocol and server are saved to Config, then the
                            // three Start calls, and only then the burst of requests below. So
                            // LoginSuccessed handlers run before any friend or cluster data is
                            // requested.
                            this.LoginStatusChange(LoginStatus.Login, "");

                            if (LoginSuccessed != null)
                                LoginSuccessed(this, new SDK.LoginSuccessedQQEventArgs());
                            //记住上次登陆信息
                            Config.Protocol = User.IsUdp ? "UDP" : "TCP";
                            // Config.Protocol is set on the line above from User.IsUdp and is
                            // written out with the server address by Config.Save; if Save throws,
                            // the outer catch skips every request that follows.
                            Config.Server = User.Server.Address.ToString();
                            Config.Save();

                            StartKeepAlive();
                            StartClientKey();
                            StartShieldingTest();//发送x0026群测试心跳

                            //此包决定了您是否可以收到对方发送的消息
                            connect.Send(new x00d1OutPacket(this) { Payload = new byte[] { 0x0D, 0x03, 0x04, 0x06, 0x07, 0x08, 0x0A, 0x0B, 0x0C, 0x0D, 0x0E, 0x0F, 0x10, 0x24 } });

                            //获取我自己的信息
                            connect.Send(new x001dOutPacket(this) { SendData = new byte[] { 0x20 } }); // qq,昵称
                            connect.Send(new x001dOutPacket(this) { SendData = new byte[] { 0x21 } }); // 城市
                            connect.Send(new x001dOutPacket(this) { SendData = new byte[] { 0x22 } }); // 生日
                            connect.Send(new x001dOutPacket(this) { SendData = new byte[] { 0x31 } }); // 性别
                            //不知道这是些什么包，但应该要发，不然可能会被T
                            UpdateCookie();
                            // None of 0x0001, 0x0195, 0x0169, 0x019B, 0x01A5, 0x01AE, 0x07FF or
                            // 0x00D4 has a case in this switch, so their replies only reach the
                            // reset.Set after it.
                            connect.Send(new x0001OutPacket(this));
                            connect.Send(new x0195OutPacket(this));

                            //应该要发，不然可能会被T
                            connect.Send(new RawOutPacket(this, QQCommand.Command0169) { bytes = new byte[] { 0x0d, 0x00, 0x0f, 0x56, 0xf5, 0x40, 0x9f, 0xa4, 0x14, 0xaf, 0xb4, 0xa4, 0x07, 0x36, 0xb5, 0x47, 0x3b, 0x34, 0x59, 0x55, 0x20 } });
                            // RawOutPacket sends the given bytes as the body under the named
                            // command. These arrays are sent exactly as written and are not built
                            // from any state.
                            connect.Send(new RawOutPacket(this, QQCommand.Command0169) { bytes = new byte[] { 0x0e, 0x00, 0x0f, 0x56, 0xf5 } });

                            connect.Send(new RawOutPacket(this, QQCommand.Command019B) { bytes = new byte[] { 0x01, 0x00, 0x00, 0x00, 0x00, 0x01, 0x00, 0x00 } });
                            connect.Send(new RawOutPacket(this, QQCommand.Command01A5) { bytes = new byte[] { 0x01, 0x00, 0x00, 0x0f, 0xf0, 0x01, 0x00, 0x00 } });
                            connect.Send(new RawOutPacket(this, QQCommand.Command01AE) { bytes = new byte[] { 0x19, 0x00, 0x00, 0x00, 0x00, 0x00, 0x01, 0x02, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 } });
                            connect.Send(new RawOutPacket(this, QQCommand.Command07FF) { bytes = new byte[] { 0x01, 0x00, 0x00, 0x00, 0x00, 0x01, 0x00, 0x08, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 } });
                            
                            // All three 0x00D4 bodies begin with User.QQ written by ByteBuffer;
                            // the second and third add a different fixed tail.
                            connect.Send(new RawOutPacket(this, QQCommand.Command00D4) { bytes = new ByteBuffer().Write(User.QQ).ToArray() });
                            connect.Send(new RawOutPacket(this, QQCommand.Command00D4) { bytes = new ByteBuffer().Write(User.QQ).Write(new byte[] { 0x00, 0x0B, 0x00, 0x0C, 0x00, 0x0D, 0x00, 0x0E, 0x00, 0x0F }).ToArray() });
                            connect.Send(new RawOutPacket(this, QQCommand.Command00D4) { bytes = new ByteBuffer().Write(User.QQ).Write(new byte[] { 0x00, 0x10 }).ToArray() });
                            // The 0x005C reply is handled in the Command005C case below, which
                            // raises QQLevel. The two sends that follow start the two chains.
                            // 0x003E GET begins the friend pages handled in the Command003E case.
                            // 0x0134 with no Offset set begins the cluster list at offset 0, and
                            // the Command0134 case pages on from there.
                            connect.Send(new x005cOutPacket(this) { Cmd = 136 });
                            //连续地发送获取个性签名command

                            connect.Send(new x003eOutPacket(this) { SubCommand = x003eSubCommand.GET });
                            //请求群列表
                            connect.Send(new x0134OutPacket(this));
                        }
                        #endregion
                        break;
                    case QQCommand.Command0081:
                        #region in
                        {
                            x0081InPacket inPck = e.inPacket as x0081InPacket;
                            // A 删除 status removes every friend with that QQ from User.Friends; any
                            // other status leaves the list alone. StatusChanged is raised for each
                            // status, provided the packet carries a Friend.
                            if (inPck.QQStatus == QQStatus.删除)
                                User.Friends.RemoveAll(t => t.QQ == inPck.Friend.QQ);
                            if (StatusChanged != null && inPck.Friend != null) StatusChanged(this, new StatusChangedQQEventArgs() { friend = inPck.Friend });
                        }
                        #endregion
                        break;
                    case QQCommand.Command0027:
                        #region in
                        {
                            x0027InPacket inPck = e.inPacket as x0027InPacket;
                            if (inPck.Finished)//好友列表接收完成，请求头像和备注信息
                            {
                                if (SystemMessage != null)
                                    SystemMessage(this, new SDK.SystemMessageQQEventArgs() { Message = SDK.SystemMessage.FirendStatus });

                                // Remark requests go out in batches of 16, with a 50 ms pause
                                // after each batch that is not the last. Example: 40 friends give
                                // i = 0, 16 and 32, batches of 16, 16 and 8, and two pauses.
                                // Exactly 32 friends give two batches of 16 and one pause, because
                                // 16 remaining is not more than 16.
                                for (int i = 0; i < User.Friends.Count; i += 16)
                                {
                                    if (User.Friends.Count - i > 16)
                                    {
                                        connect.Send(new x0126OutPacket(this) { friends = User.Friends.Skip(i).Take(16).ToList() });
                                        Thread.Sleep(50);
                                    }
                                    else connect.Send(new x0126OutPacket(this) { friends = User.Friends.Skip(i).ToList() });
                                }
                            }
                            else//好友列表接收未完成，继续请求
                            {
                                // An unfinished page asks again from the position the reply
                                // reports.
                                connect.Send(new x0027OutPacket(this) { StartPosition = inPck.Position });
                            }
                        }
                        #endregion
                        break;
                    // 0x0115 is accepted without any work and goes straight to the reset after the
                    // switch.
                    case QQCommand.Command0115:
                        break;
                    case QQCommand.Command0126:
                        #region in
                        // Each 0x0126 reply raises FriendNick, so one login raises it once per
                        // batch sent from the Command0027 case.
                        if (SystemMessage != null)
                            SystemMessage(this, new SDK.SystemMessageQQEventArgs() { Message = SDK.SystemMessage.FriendNick });
                        #endregion
                        break;
                    case QQCommand.Command003E:
                        #region in
                        {
                            // When the last page comes back, the next step is sent only if the
                            // request was a GET. The null-conditional gives null when there is no
                            // request, which is not GET, so nothing is sent then.
                            x003eInPacket inPck = e.inPacket as x003eInPacket;
                            // NextQQ 0 marks the last page; the online list is asked once the friend list is in.
                            if (inPck.NextQQ != 0)
                                connect.Send(new x003eOutPacket(this) { SubCommand = x003eSubCommand.GET, NextQQ = inPck.NextQQ });
                            else if ((e.outPacket as x003eOutPacket)?.SubCommand == x003eSubCommand.GET)
                                //连续地发送获取好友的命令，还没收到好友在线状态的包
                                connect.Send(new x0027OutPacket(this));
                        }
                        #endregion
                        break;
                    case QQCommand.Command0067:
                        #region in

                        {
                            x0067InPacket inPck = e.inPacket as x0067InPacket;
                            // Only GET replies raise FriendSignature; MODIFY, DELETE and any other
                            // value are accepted without any work.
                            switch (inPck.SubCommand)
                            {
                                case SignatureSubCmd.MODIFY:
                                    break;
                                case SignatureSubCmd.DELETE:
                                    break;
                                case SignatureSubCmd.GET:
                                    if (SystemMessage != null)
                                        SystemMessage(this, new SDK.SystemMessageQQEventArgs() { Message = SDK.SystemMessage.FriendSignature });
                                    break;
                            }
                        }
                        #endregion
                        break;
                    case QQCommand.Command00CE:
                        #region in
                        {
                            x00ceInPacket inPacket = e.inPacket as x00ceInPacket;
                            switch (inPacket.Type)
                            {
                                case x00ceSubCommand.NormalIM:
                                case x00ceSubCommand.DengLuIM:
                                    // NormalIM and DengLuIM are treated alike. The message type
                                    // then picks the branch, and types other than IP, TEXT and
                                    // Vibration are ignored.
                                    switch (inPacket.Message.MsgType)
                                    {
                                        case NormalIMType.IP:
                                            Friend fir = GetFriend(inPacket.Sender);
                                            // For an IP message the message text is stored as the
                                            // friend's IP; a sender that GetFriend does not find
                                            // is skipped.
                                            if (fir != null) fir.IP = inPacket.Message.Message;
                                            break;
                                        case NormalIMType.TEXT:
                                            if (inPacket != null && inPacket.Message != null)
                                            {
                                                // This return leaves the whole method, so for an
                                                // auto-reply the red bag event, the delivery and the
                                                // reset.Set after the switch are all skipped.
                                                if (inPacket.Message.AutoReply) return;//程序自身不需要过滤自动回复了
                                                // A private red bag is passed on as it came, without
                                                // the RedBagType or ExternalId that the group and
                                                // subject cases set, and it is raised before the
                                                // message text is delivered.
                                                if (inPacket.Message.redbag != null && RedBagEvent != null)
                                                {
                                                    RedBagEvent(this, inPacket.Message.redbag);
                                                }
                                                // TotalFragments of 0 or 1 means a whole message,
                                                // which is delivered at once. Larger counts are kept
                                                // in normalIMs until every piece of the same message
                                                // is present.
                                                if (inPacket.Message.TotalFragments <= 1)
                                                {
                                                    OnReceiveNormalIM(inPacket.Sender, inPacket.Message.Message, inPacket.Message.SendTime, inPacket.Message.FontStyle);
                                                }
                                                else if (inPacket.Message.TotalFragments > 1)
                                                {
                                                    this.normalIMs.Add(inPacket.Message);
                                                    // The buffer is capped. When it passes 1000 entries
                                                    // the oldest half is dropped; for example, the
                                                    // 1001st piece makes RemoveRange(0, 500) leave 501.
                                                    // This runs before the pieces are gathered, so a
                                                    // message whose earlier pieces were in the dropped
                                                    // half can no longer reach its count.
                                                    if (this.normalIMs.Count > 1000) this.normalIMs.RemoveRange(0, this.normalIMs.Count / 2);

                                                    // Pieces belong together when Number, Time and
                                                    // sender all match. Example: with TotalFragments 3,
                                                    // the first two arrivals find 1 and 2 pieces and
                                                    // wait, and the third finds 3, so the message is
                                                    // joined.
                                                    List<NormalIM> nims = this.normalIMs.Where(n => n.Number == inPacket.Message.Number && n.Time == inPacket.Message.Time && n.Sender == inPacket.Sender).ToList();
                                                    if (nims.Count == inPacket.Message.TotalFragments)
                                                    {
                                                        // Pieces are sorted by FragmentSequence before joining,
                                                        // so arrival order does not matter here.
                                                        NormalIM im = NormalIM.Concat(nims.OrderBy(n => n.FragmentSequence).ToList());
                                                        // The joined pieces are taken out of the buffer, so
                                                        // a later message with the same key starts from
                                                        // zero. Send time and font come from the piece that
                                                        // completed the set, not from the first piece.
                                                        nims.ForEach((nim) => normalIMs.Remove(nim));
                                                        OnReceiveNormalIM(im.Sender, im.Message, inPacket.Message.SendTime, inPacket.Message.FontStyle);
                                                    }
                                                }
                                            }
                                            break;
                                        case NormalIMType.Vibration:
                                            // The sender is passed as QQ, and the message's
                                            // IsFirstVibration is passed as First.
                                            if (ReceiveVibration != null)
                                                ReceiveVibration(this, new ReceiveVibrationQQEventArgs() { QQ = inPacket.Sender, First = inPacket.Message.IsFirstVibration });
                                            break;
                                    }
                                    break;
                                // Temporary session messages follow the same fragment rules as
                                // normal ones and share the normalIMs buffer; the session's
                                // ExternalId is passed along to OnReceiveTempIM.
                                case x00ceSubCommand.TempIM:
                                    if (inPacket != null && inPacket.Message != null)
                                    {
                                        // As in the normal branch, this return also skips the
                                        // reset.Set after the switch.
                                        if (inPacket.Message.AutoReply) return;//程序自身不需要过滤自动回复了
                                        if (inPacket.Message.TotalFragments <= 1)
                                        {
                                            OnReceiveTempIM(inPacket.Session.ExternalId, inPacket.Sender, inPacket.Message.Message, inPacket.Message.SendTime, inPacket.Message.FontStyle);
                                        }
                                        else if (inPacket.Message.TotalFragments > 1)
                                        {
                                            this.normalIMs.Add(inPacket.Message);
                                            if (this.normalIMs.Count > 1000) this.normalIMs.RemoveRange(0, this.normalIMs.Count / 2);

                                            List<NormalIM> nims = this.normalIMs.Where(n => n.Number == inPacket.Message.Number && n.Time == inPacket.Message.Time && n.Sender == inPacket.Sender).ToList();
                                            if (nims.Count == inPacket.Message.TotalFragments)
                                            {
                                                NormalIM im = NormalIM.Concat(nims.OrderBy(n => n.FragmentSequence).ToList());
                                                nims.ForEach((nim) => normalIMs.Remove(nim));
                                                OnReceiveTempIM(inPacket.Session.ExternalId, im.Sender, im.Message, inPacket.Message.SendTime, inPacket.Message.FontStyle);
                                            }
                                        }
                                    }
                                    break;
                            }
                        }
                        #endregion
                        break;
                    case QQCommand.Command005C:
                        #region in
                        {
                            x005cInPacket inPck = e.inPacket as x005cInPacket;
                            // The level fields of the reply are copied into the event arguments;
                            // nothing is stored on User.
                            if (QQLevel != null) QQLevel(this, new QQLevelQQEventArgs() { VIP = inPck.VIP, ActiveDays = inPck.ActiveDays, Level = inPck.Level, UpgradeDays = inPck.UpgradeDays });
                        }
                        #endregion
                        break;
                    case QQCommand.Command0002:
                        #region in
                        {
                            x0002InPacket inPck = e.inPacket as x0002InPacket;
                            // The concrete class of inPck differs by subcommand (admin, member
                            // list, cards, quit), and each case casts to the class it needs.
                            switch (inPck.SubCommand)
                            {
                                case ClusterCommand.Command2A:
                                    {
                                        // The reply is attached to its request before the
                                        // reset.Set after the switch, so code holding the request
                                        // can read InPacket once that reset is set.
                                        e.outPacket.InPacket = inPck;
                                    }
                                    break;
                                case ClusterCommand.Command1B: //add admin
                                    {
                                        ClusterAdminInPacket inPck2 = inPck as ClusterAdminInPacket;
                                        // Both the group's external id and the member's QQ must be
                                        // above 10000. The cluster is found by ExternalId and the
                                        // member in its cached list; a miss at either step drops
                                        // the change without an event.
                                        if (inPck2.ExternalId > 10000 && inPck2.QQ > 10000)
                                        {
                                            Cluster cluster = User.Clusters.FirstOrDefault(c => c.ExternalId == inPck2.ExternalId);
                                            if (cluster != null)
                                            {
                                                ClusterMember member = cluster.members.FirstOrDefault(m => m.QQ == inPck2.QQ);
                                                if (member != null)
                                                {
                                                    // An Admin value of 0 clears bit 0 of Role, any other
                                                    // value sets it; the other bits are kept.
                                                    if (inPck2.Admin == 0)
                                                        member.Role &= 0xFE;
                                                    else member.Role |= 1;

                                                    // The event is raised after Role has been updated,
                                                    // so handlers read the new value. Example: Role 0x03
                                                    // with Admin 0 has become 0x02, and Role 0x02 with
                                                    // Admin 1 has become 0x03.
                                                    if (ClusterAdminChanged != null)
                                                        ClusterAdminChanged(this, new ClusterAdminChangedQQEventArgs()
                                                        {
                                                            Cluster = cluster,
                                                            ClusterMember = member
                                                        });
                                                }
                                            }
                                        }
                                    }
                                    break;
                                case ClusterCommand.Command72:
                                    {
                                        ClusterMembersListInPacket inPck2 = e.inPacket as ClusterMembersListInPacket;
                                        // ReplyCode 0 means the page holds data. Any other code
                                        // removes the cluster, and its id is taken from the
                                        // request the reply carries in OutPacket rather than from
                                        // the reply.
                                        if (inPck2.ReplyCode == 0)
                                        {
                                            Cluster cluster = inPck2.cluster;
                                            // While Finished is false the list is paged on from
                                            // inPck2.Next. Once it is finished, member cards are
                                            // asked first and member details after.
                                            if (inPck2.Finished)
                                            {
                                                connect.Send(new ClusterMemberCardsOutPacket(this) { ClusterId = cluster.ClusterId });
                                                #region 请求群成员信息
                                                // Details go out in batches of 30, each followed by
                                                // a 0x0391 request for the same group and a 50 ms
                                                // pause, the last batch included. Example: 65
                                                // members give i = 0, 30 and 60, batches of 30, 30
                                                // and 5, three 0x0391 requests and about 150 ms of
                                                // sleeping.
                                                for (int i = 0; i < cluster.members.Count; i += 30)
                                                {
                                                    connect.Send(new ClusterMembersOutPacket(this) { ClusterId = cluster.ClusterId, Members = cluster.members.Skip(i).Take(cluster.members.Count - i > 30 ? 30 : cluster.members.Count - i).ToList() });
                                                    connect.Send(new x0391OutPacket(this) { ExternalId = cluster.ExternalId });
                                                    Thread.Sleep(50);
                                                }
                                                #endregion
                                                // ClusterMember is raised with the group's external
                                                // id once all batches have been sent, not once their
                                                // replies arrive.
                                                if (SystemMessage != null)
                                                    SystemMessage(this, new SDK.SystemMessageQQEventArgs() { Message = SDK.SystemMessage.ClusterMember, Id = cluster.ExternalId });
                                                
                                            }
                                            else
                                            {
                                                GetClusterInfo(cluster.ClusterId, inPck2.Next,0);
                                            }
                                        }
                                        else
                                        {
                                            ClusterMembersListOutPacket outPck = inPck2.OutPacket as ClusterMembersListOutPacket;
                                            User.Clusters.RemoveAll(c => c.ClusterId == outPck.ClusterId);
                                        }
                                    }
                                    break;
                                case ClusterCommand.Command8F:
                                    {
                                        ClusterMemberCardsOutPacket outPck = e.outPacket as ClusterMemberCardsOutPacket;
                                        ClusterMemberCardsInPacket inPck2 = inPck as ClusterMemberCardsInPacket;
                                        // Member cards page on with Next until it is 0. The last
                                        // page then starts SearchGroupMembers and GetGroupInfoEn
                                        // for the group, provided the reply names a cluster.
                                        if (inPck2.Next != 0)
                                            connect.Send(new ClusterMemberCardsOutPacket(this) { ClusterId = inPck2.ClusterId, Next = inPck2.Next });
                                        else if (inPck2.Cluster != null)
                                        {
                                            SearchGroupMembers(inPck2.Cluster.ExternalId);
                                            GetGroupInfoEn(inPck2.Cluster.ExternalId);
                                        }
                                    }
                                    break;

                                // These cluster subcommands are accepted without any work.
                                case ClusterCommand.Command0C:
                                    break;
                                case ClusterCommand.Command06:
                                    break;
                                case ClusterCommand.Command30:
                                    break;
                                case ClusterCommand.Command3D:
                                    break;
                                case ClusterCommand.Command31:
                                    break;
                                case ClusterCommand.Command32:
                                    break;
                                case ClusterCommand.Command09:
                                    {
                                        // On quit the cluster is removed from User.Clusters first.
                                        // MemberExitCluster is raised only if the own QQ is in the
                                        // removed cluster's cached member list, so a cluster
                                        // without that entry is removed with no event.
                                        ClusterQuitInPacket inPck2 = inPck as ClusterQuitInPacket;
                                        Cluster cluster = User.Clusters.FirstOrDefault(c => c.ClusterId == inPck2.ClusterId);
                                        if (cluster != null)
                                        {
                                            User.Clusters.Remove(cluster);
                                            ClusterMember member = cluster.members.FirstOrDefault(m => m.QQ == User.QQ);
                                            if (member != null)
                                            {
                                                if (MemberExitCluster != null)
                                                    MemberExitCluster(this, new MemberExitClusterQQEventArgs()
                                                    {
                                                        Cluster = cluster,
                                                        ClusterMember = member
                                                    });
                                            }
                                        }
                                    }
                                    break;
                                case ClusterCommand.Command73:
                                    break;

                            }
                        }
                        #endregion
                        break;
                    case QQCommand.Command01DC:
                        #region in
                        {
                            // This case casts and checks for null; a notice for a group not in
                            // User.Clusters is dropped.
                            x01dcInPacket inPck = e.inPacket as x01dcInPacket;
                            if (inPck != null)
                            {
                                Cluster cluster = User.Clusters.FirstOrDefault(c => c.ExternalId == inPck.ExternalId);
                                if (cluster != null)
                                {
                                    // The old notice is kept for the event, and the new one is
                                    // already on Cluster.Notice when handlers run. The event also
                                    // carries the changer's QQ and the modify time.
                                    string oldNotice = cluster.Notice;
                                    cluster.Notice = inPck.Notice;
                                    #region 群公告事件

                                    if (ClusterNoticeChanged != null)
                                    {
                                        ClusterNoticeChanged(this, new ClusterNoticeChangedEventArgs()
                                        {
                                            QQ = inPck.QQ,
                                            Cluster = cluster,
                                            OldNotice = oldNotice,
                                            Time = inPck.ModifyTime
                                        });
                                    }
                                    #endregion
                                }
                            }
                        }
                        #endregion
                        break;
                    case QQCommand.Command0058:
                        #region in
                        {
                            x0058InPacket inPck = e.inPacket as x0058InPacket;
                            // A server time later than User.EndTime leads to Logout instead of
                            // KeepAlive. Otherwise the alive count, status and server time from
                            // the reply are passed on.
                            if (inPck.ServerTime > User.EndTime) Logout();
                            else
                            {
                                if (KeepAlive != null)
                                    KeepAlive(this, new KeepAliveQQEventArgs() { AliveCount = inPck.AliveCount, QQStatus = inPck.QQStatus, ServerTime = inPck.ServerTime });
                                
                            }
                        }
                        #endregion
                        break;
                    case QQCommand.Command0017: // 接受消息
                        #region in
                        {
                            x0017InPacket inPck = e.inPacket as x0017InPacket;
                            // The subtype picks the kind of notice; subtypes not listed are
                            // ignored but still reach the reset.Set after the switch.
                            switch (inPck.Type)
                            {
                                case x0017SubCommand.Option0009: // 群未分片消息
                                case x0017SubCommand.Option000A: // 群已分片消息
                                    #region 群消息
                                    {
                                        // Group messages of these two subtypes are delivered
                                        // through OnReceiveNormalIM with the packet's sender. They
                                        // use the same fragment buffer, cap and grouping as
                                        // private messages.
                                        if (inPck.Message.TotalFragments <= 1)
                                        {
                                            OnReceiveNormalIM(inPck.Sender, inPck.Message.Message, inPck.Message.SendTime, inPck.Message.FontStyle);
                                        }
                                        else if (inPck.Message.TotalFragments > 1)
                                        {
                                            this.normalIMs.Add(inPck.Message);
                                            if (this.normalIMs.Count > 1000) this.normalIMs.RemoveRange(0, this.normalIMs.Count / 2);
                                            List<NormalIM> nims = this.normalIMs.Where(n => n.Number == inPck.Message.Number && n.Time == inPck.Message.Time && n.Sender == inPck.Sender).ToList();
                                            if (nims.Count == inPck.Message.TotalFragments)
                                            {
                                                NormalIM im = NormalIM.Concat(nims.OrderBy(n => n.FragmentSequence).ToList());
                                                nims.ForEach((nim) => normalIMs.Remove(nim));
                                                OnReceiveNormalIM(im.Sender, im.Message, inPck.Message.SendTime, inPck.Message.FontStyle);
                                            }
                                        }

                                    }
                                    #endregion
                                    break;

                                case x0017SubCommand.Option0021: // 被拉进群
                                    #region 被拉进群
                                    {
                                        #region AddedToClusterEvent

                                        // The joined member is looked up with GetClusterMemberInfo
                                        // by the group's external id and the member's QQ; when the
                                        // packet names no member, the event gets null.
                                        ClusterMember member = inPck.ClusterMember != null ? this.GetClusterMemberInfo(inPck.Cluster.ExternalId, inPck.ClusterMember.QQ) : null;
                                        OnAddedToCluster(new AddedToClusterQQEventArgs()
                                        {
                                            Cluster = inPck.Cluster,
                                            ClusterMember = member,
                                            ClusterMemberAdmin = inPck.ClusterMemberAdmin,
                                            IsInvite = inPck.IsInvite,
                                        });
                                        #endregion

                                    }
                                    #endregion
                                    break;
                                case x0017SubCommand.Option0022: // 退出群
                                    #region 退出群
                                    {
                                        // The exit event passes the packet's cluster, member and
                                        // admin objects as they are; User.Clusters and the cached
                                        // member lists are not changed here.
                                        if (MemberExitCluster != null)
                                            MemberExitCluster(this, new MemberExitClusterQQEventArgs()
                                            {
                                                Cluster = inPck.Cluster,
                                                ClusterMember = inPck.ClusterMember,
                                                ClusterMemberAdmin = inPck.ClusterMemberAdmin,
                                            });
                                    }
                                    #endregion
                                    break;
                                case x0017SubCommand.Option002C: // 成为管理员
                                    #region 成为管理员
                                    {
                                        // The admin event uses the packet's own cluster and
                                        // member, unlike the 0x0002 Command1B case, which updates
                                        // Role on the cached member first.
                                        if (ClusterAdminChanged != null)
                                            ClusterAdminChanged(this, new ClusterAdminChangedQQEventArgs()
                                            {
                                                Cluster = inPck.Cluster,
                                                ClusterMember = inPck.ClusterMember,
                                            });
                                    }
                                    #endregion
                                    break;
                                case x0017SubCommand.Option002D: // 群信息发生变更
                                    #region 群信息发生变更
                                    {
                                        // The event object comes ready-made from the packet and is
                                        // passed on unchanged.
                                        if (ClusterEvent != null)
                                            ClusterEvent(this, inPck.Event);
                                    }
                                    #endregion
                                    break;
                                case x0017SubCommand.Option002F: // 名片发生变更
                                    #region 名片发生变更
                                    {
                                        // UpdateCard is emptied before the card is posted. After a
                                        // successful Post, isRobot is true only if a MemberCard
                                        // entry was added to UpdateCard since that clearing. Index
                                        // is PostIndex minus one, so PostIndex 3 gives Index 2.
                                        UpdateCard.RemoveAll(item => true);
                                        MemberCard memberCard = new MemberCard(this.User)
                                        {
                                            ExternalId = inPck.Cluster.ExternalId,
                                            Index = inPck.PostIndex - 1,
                                        };
                                        // Post is always called first. The cached card is updated
                                        // only when Post returns true and CardChanged has a
                                        // handler, so with no handler the member's Card stays as
                                        // it was.
                                        if (memberCard.Post() && CardChanged != null)
                                        {
                                            bool isRobot = UpdateCard.RemoveAll(item => item is MemberCard) > 0;
                                            Cluster cluster = User.Clusters.FirstOrDefault(cl => cl.ExternalId == memberCard.ExternalId);
                                            if (cluster != null)
                                            {
                                                // Only the own account's member entry is updated:
                                                // the previous card goes to OldCard and the posted
                                                // one to Card before the event is raised.
                                                ClusterMember member = cluster.members.FirstOrDefault(m => m.QQ == this.User.QQ);
                                                if (member != null)
                                                {
                                                    member.OldCard = member.Card;
                                                    member.Card = memberCard.Card;
                                                    CardChanged(this, new CardChangedQQEventArgs() { Cluster = cluster, ClusterMember = member, IsRobot = isRobot });
                                                }
                                            }
                                        }
                                    }
                                    #endregion
                                    break;
                                case x0017SubCommand.Option0030: // 网络掉线、重复登录
                                    #region 网络掉线、重复登录
                                    {
                                        // The status is set to Logout only when LostConnection has
                                        // a handler; with none, this packet changes nothing.
                                        if (LostConnection != null)
                                        {
                                            User.LoginStatus = LoginStatus.Logout;
                                            LostConnection(this, new LostConnectionQQEventArgs() { Message = inPck.x30Message });
                                        }
                                    }
                                    #endregion
                                    break;
                                case x0017SubCommand.Option0041: // 个性签名已经变更
                                    #region 个性签名已经变更
                                    {
                                        // The friend from the packet is passed on; no signature is
                                        // stored on User here.
                                        if (SignatureChanged != null) SignatureChanged(this, new SignatureChangedQQEventArgs() { friend = inPck.Friend });
                                    }
                                    #endregion
                                    break;
                                case x0017SubCommand.Option002B: // 共同成员找回
                                case x0017SubCommand.Option0052: // 对外群消息
                                    #region 群消息
                                    {

                                        // A group known only by internal id (ExternalId 0)
                                        // triggers a GetClusterInfo request, and the message is
                                        // still delivered now with the cluster as it is.
                                        if (inPck.Cluster != null && inPck.Cluster.ExternalId == 0) GetClusterInfo(inPck.Cluster.ClusterId);
                                        MessageInfo msgInfo;
                                        // Removes the sendMsgInfo entry keyed by this message's
                                        // sequence, before the message is delivered.
                                        sendMsgInfo.TryRemove(inPck.ClusterMessage.Sequence, out msgInfo);
                                        if (inPck.ClusterMessage.TotalFragments <= 1)
                                        {
                                            OnReceiveClusterIM(inPck.Cluster, inPck.ClusterMember, inPck.ClusterMessage.Message,
                                                inPck.ClusterMessage.SendTime, inPck.ClusterMessage.Sequence,
                                                inPck.ClusterMessage.MessageId, inPck.ClusterMessage.FontStyle);
                                        }
                                        else if (inPck.ClusterMessage.TotalFragments > 1)
                                        {
                                            // Group pieces go to clusterIMs, capped at 1000 like
                                            // normalIMs, and are grouped by Number, Time and the
                                            // message's own Sender. The joined text is delivered
                                            // with the sequence, message id, send time and font of
                                            // the piece that completed the set.
                                            this.clusterIMs.Add(inPck.ClusterMessage);
                                            if (this.clusterIMs.Count > 1000) this.clusterIMs.RemoveRange(0, this.clusterIMs.Count / 2);
                                            List<ClusterIM> cims = this.clusterIMs.Where(n => n.Number == inPck.ClusterMessage.Number && n.Time == inPck.ClusterMessage.Time && n.Sender == inPck.ClusterMessage.Sender).ToList();
                                            if (cims.Count == inPck.ClusterMessage.TotalFragments)
                                            {
                                                // Concat is called on a new ClusterIM built for this
                                                // client, with the pieces sorted by
                                                // FragmentSequence.
                                                ClusterIM im = new ClusterIM(this).Concat(cims.OrderBy(n => n.FragmentSequence).ToList());
                                                cims.ForEach((cim) => clusterIMs.Remove(cim));
                                                OnReceiveClusterIM(inPck.Cluster, inPck.ClusterMember, im.Message,
                                                    inPck.ClusterMessage.SendTime, inPck.ClusterMessage.Sequence,
                                                    inPck.ClusterMessage.MessageId, inPck.ClusterMessage.FontStyle);
                                            }
                                        }
                                        // 群红包
                                        if (inPck.ClusterMessage.redbag != null && RedBagEvent != null)
                                        {
                                            // Group red bags get RedBagType 1 and the group's
                                            // external id, and are raised after the message has
                                            // been delivered.
                                            inPck.ClusterMessage.redbag.RedBagType = 1;
                                            inPck.ClusterMessage.redbag.ExternalId = inPck.Cluster.ExternalId;
                                            RedBagEvent(this, inPck.ClusterMessage.redbag);
                                        }



                                    }
                                    #endregion
                                    break;
                                case x0017SubCommand.Option0053: // 主题消息
                                    #region 主题消息
                                    {
                                        // 主题红包
                                        if (inPck.ClusterMessage.redbag != null && RedBagEvent != null)
                                        {
                                            // Subject red bags get RedBagType 2 and the packet's
                                            // sender as ExternalId, and are raised before the
                                            // message, the reverse of the group case.
                                            inPck.ClusterMessage.redbag.RedBagType = 2;
                                            inPck.ClusterMessage.redbag.ExternalId = inPck.Sender;
                                            RedBagEvent(this, inPck.ClusterMessage.redbag);
                                        }

                                        // Subject messages use the message's ClusterId and Sender,
                                        // with the same clusterIMs buffer rules as group messages.
                                        if (inPck.ClusterMessage.TotalFragments <= 1)
                                        {
                                            OnReceiveSubjectIM(inPck.ClusterMessage.ClusterId, inPck.ClusterMessage.Sender, inPck.ClusterMessage.Message, inPck.ClusterMessage.SendTime, inPck.ClusterMessage.FontStyle);
                                        }
                                        else if (inPck.ClusterMessage.TotalFragments > 1)
                                        {
                                            this.clusterIMs.Add(inPck.ClusterMessage);
                                            if (this.clusterIMs.Count > 1000) this.clusterIMs.RemoveRange(0, this.clusterIMs.Count / 2);
                                            List<ClusterIM> cims = this.clusterIMs.Where(n => n.Number == inPck.ClusterMessage.Number && n.Time == inPck.ClusterMessage.Time && n.Sender == inPck.ClusterMessage.Sender).ToList();
                                            if (cims.Count == inPck.ClusterMessage.TotalFragments)
                                            {
                                                ClusterIM im = new ClusterIM(this).Concat(cims.OrderBy(n => n.FragmentSequence).ToList());
                                                cims.ForEach((cim) => clusterIMs.Remove(cim));
                                                OnReceiveSubjectIM(inPck.ClusterMessage.ClusterId, inPck.ClusterMessage.Sender, im.Message, inPck.ClusterMessage.SendTime, inPck.ClusterMessage.FontStyle);
                                            }
                                        }
                                    }
                                    #endregion
                                    break;
                                case x0017SubCommand.Option0054: // 申请入群通知
                                    #region 申请入群通知
                                    {
                                        // Nothing is fetched when no handler is attached.
                                        // GetQunSysMsg may give null; otherwise the first system
                                        // message for this group whose OpQQ is the sender is
                                        // attached. The event's QQ is JoinTokenQQ, not Sender.
                                        if (AddToClusterNeedAuth != null)
                                        {
                                            QunSysMsg sysMsg = null;
                                            List<QunSysMsg> sysMsgs = GetQunSysMsg();
                                            if (sysMsgs != null)
                                                sysMsg = sysMsgs.FirstOrDefault(item => item.ExternalId == inPck.Cluster.ExternalId && item.OpQQ == inPck.Sender);
                                            AddToClusterNeedAuth(this, new AddToClusterNeedAuthQQEventArgs()
                                            {
                                                Cluster = inPck.Cluster,
                                                QQ = inPck.JoinTokenQQ,
                                                Message = inPck.x54Message,
                                                SysMsg = sysMsg,
                                            });
                                        }
                                    }
                                    #endregion
                                    break;
                                case x0017SubCommand.Option0055: // 同意/创建的群"保存通讯录"
                                    #region 同意入群 or 创建群
                                    {
                                        // Here the packet's Sender is passed to GetClusterInfo as
                                        // the group id, before OnAddedToCluster is called with the
                                        // packet's cluster and members.
                                        this.GetClusterInfo(inPck.Sender, 0, 60000);
                                        OnAddedToCluster(new AddedToClusterQQEventArgs()
                                        {
                                            Cluster = inPck.Cluster,
                                            ClusterMember = inPck.ClusterMember,
                                            ClusterMemberAdmin = inPck.ClusterMemberAdmin,
                                        });
                                    }
                                    #endregion
                                    break;
                                case x0017SubCommand.Option0056: // 拒绝入群通知
                                    #region 拒绝入群通知
                                    {
                                        // The event carries the cluster that GetCluster returns
                                        // for the packet's external id, rather than the packet's
                                        // own cluster object, and that result may be null for an
                                        // unknown group.
                                        Cluster cluster = GetCluster(inPck.Cluster.ExternalId);
                                        if (RejectJoinCluster != null)
                                            RejectJoinCluster(this, new RejectJoinClusterQQEventArgs()
                                            {
                                                Cluster = cluster,
                                                ClusterMemberAdmin = inPck.ClusterMemberAdmin,//群管理员

                                                Message = inPck.x56Message,
                                            });
                                    }
                                    #endregion
                                    break;

                                case x0017SubCommand.Option002E://002E 群验证
                                case x0017SubCommand.Option0057: // 群邀请
                                    #region 群邀请

                                    {
                                        //群号被重置
                                        if (inPck.Cluster != null && inPck.Cluster.Name == null)
                                        {
                                            // A cluster with no Name triggers GetClusterInfo and a
                                            // 200 ms pause on this thread before the invite event
                                            // is raised with the packet's objects.
                                            GetClusterInfo(inPck.Cluster.ClusterId);
                                            Thread.Sleep(200);
                                        }
                                        if (AddedToClusterInvite != null)
                                            AddedToClusterInvite(this, new AddedToClusterInviteQQEventArgs()
                                            {
                                                Cluster = inPck.Cluster,
                                                ClusterMember = inPck.ClusterMember,
                                                ClusterMemberAdmin = inPck.ClusterMemberAdmin,
                                            });

                                    }
                                    #endregion
                                    break;

                                // Friend verification notices are accepted without any work.
                                case x0017SubCommand.Option00E7: // 好友验证通知

                                    break;
                                case x0017SubCommand.Option00BB: // 被请求加好友
                                    #region 被请求加好友
                                    {
                                        // The packet's ready-made AddMeFriendNeedAuth object is
                                        // passed straight to the event.
                                        if (AddMeFriendNeedAuth != null)
                                            AddMeFriendNeedAuth(this, inPck.AddMeFriendNeedAuth);
                                    }
                                    #endregion
                                    break;

                                case x0017SubCommand.Option00D0: // 声音
                                    #region 声音
                                    {
                                        string fileName = inPck.AudioFileName;
                                        byte[] audioToken = inPck.AudioToken;
                                        // The audio is written only when the name is not blank,
                                        // the token bytes are not empty and the combined path
                                        // stays inside the temp folder. File.WriteAllBytes
                                        // replaces an existing file of that name. Example:
                                        // AudioFileName ../x fails the check, and only the raw
                                        // packet data is logged.
                                        if (!string.IsNullOrWhiteSpace(fileName) && audioToken != null && audioToken.Length > 0
                                            && IsPathInDirectory(Path.GetTempPath(), Path.Combine(Path.GetTempPath(), fileName)))
                                        {
                                            //保存
                                            string fullPath = Path.Combine(Path.GetTempPath(), fileName);
                                            File.WriteAllBytes(fullPath, audioToken);

                                            string md5 = Util.ToHex(inPck.AudioToken, "", "{0}");

                                            // The delivered text is the file name inside a
                                            // [声音=.../] tag, sent as a normal IM from the packet's
                                            // QQ with the local time and no font.
                                            string message = string.Format("[声音={0}/]", fileName);
                                            OnReceiveNormalIM(inPck.QQ, message, DateTime.Now, null);
                                        }
                                        else QQLog.Write("错误声音数据：{0}", Util.ToHex(inPck.Data, "", "{0} "));
                                    }
                                    #endregion
                                    break;
                                case x0017SubCommand.Option00BF: // 自动添加好友
                                case x0017SubCommand.Option02DF: // 自动添加好友
                                    #region 自动添加好友
                                    {
                                        // Both subtypes raise AddMeFriend with the sender as QQ.
                                        if (AddMeFriend != null)
                                            AddMeFriend(this, new AddMeFriendQQEventArgs()
                                            {
                                                QQ = inPck.Sender
                                            });
                                    }
                                    #endregion
                                    break;
                                case x0017SubCommand.Option0206: // 群公告
                                    #region 群公告
                                    {
                                        // The notice is requested for the packet's cluster;
                                        // nothing is stored or raised here.
                                        if (inPck != null && inPck.Cluster != null)
                                            GetClusterNotice(inPck.Cluster);
                                    }
                                    #endregion
                                    break;

                                case x0017SubCommand.Option020C: // 群主题
                                    #region 群主题

                                    {
                                        if (inPck != null)
                                        {
                                          
                                            // Only SubType 3 is handled: the subject is fetched
                                            // with GetSubject by the sender, and AddMeSubject is
                                            // raised with the sender as ClusterId. Other subtypes
                                            // do nothing.
                                            switch (inPck.SubType)
                                            {
                                                case 3:
                                                    GetSubject(inPck.Sender);
                                                    #region 被邀请加入群主题
                                                    if (AddMeSubject != null)
                                                        AddMeSubject(this, new AddMeSubjectQQEventArgs()
                                                        {
                                                            ClusterId = inPck.Sender,
                                                            CreateTime = inPck.CreateTime,
                                                            QQ = inPck.QQ,
                                                            Members = inPck.Members
                                                        });
                                                    #endregion

                                                    break;
                                                default: break;
                                            }
                                        }
                                    }
                                    #endregion
                                    break;
                                case x0017SubCommand.Option02DC://x0002[0x47]
                                    #region 禁言消息
                                    {
                                        if (inPck != null)
                                        {
                                            switch (inPck.SubType)
                                            {
                                                // 0x0C raises SilencedQQEvent with the packet's QQ
                                                // and Time; 0x10 is accepted without any work; 0x11
                                                // handles a recall.
                                                case 0x0C: //禁言
                                                    #region 禁言
                                                    if (SilencedQQEvent != null)
                                                        SilencedQQEvent(this, new SDK.SilencedQQEventArgs()
                                                        {
                                                            Cluster = inPck.Cluster,
                                                            ClusterMemberAdmin = inPck.ClusterMemberAdmin,
                                                            QQ = inPck.QQ,
                                                            Time = inPck.Time,
                                                            ClusterMember=inPck.ClusterMember
                                                        });
                                                    #endregion
                                                    break;
                                                case 0x10://解禁群成员
                                                    break;
                                                case 0x11://撤回消息
                                                    #region 撤回消息
                                                    if (RecallEvent != null)
                                                    {

                                                        var recall = inPck.recallPB;
                                                        // A recall is matched only when a handler is
                                                        // attached, the packet carries recall data and the
                                                        // group id is above 10000.
                                                        if (recall != null && recall.ExternalId > 10000)
                                                        {
                                                            // A cached message matches a recall on group, sender and message id.
                                                            ReceiveClusterIMQQEventArgs args = ClusterIMCache.FirstOrDefault(new RecallFilter { recall = recall }.MatchesRecallEvent);
                                                            // A recall with no cached match is dropped. A match
                                                            // is removed from ClusterIMCache before RecallEvent,
                                                            // so handlers see the cache without it.
                                                            if (args != null)
                                                            {
                                                                //只清除撤回的缓存
                                                                ClusterIMCache.Remove(args);
                                                                RecallEvent(this, new RecallEventArgs() { ClusterIM = args });
                                                            }
                                                        }
                                                    }
                                                    #endregion
                                                    break;
                                                default: break;
                                            }
                                        }
                                    }
                                    #endregion
                                    break;
                            }
                        }
                        #endregion
                        break;

                    default: break;
                }
                // Signals the request paired with this reply once handling is done, for every
                // branch that gets here; early returns and exceptions skip it.
                if (e.outPacket != null)
                    e.outPacket.reset.Set();
            }
            catch (Exception ex)
            {
                // Exceptions from any handler are logged here and are not rethrown to the caller.
                QQLog.Error("接收处理异常", ex);
            }
        }

        /// <summary>
        /// Resolves both paths with Path.GetFullPath and checks that the target starts with the
        /// base folder plus a trailing separator, ignoring case; an empty or null base means the
        /// current folder. The separator stops a sibling folder from matching: base /data/Image
        /// does not accept /data/Images/a, and the base folder itself without a file name is not
        /// accepted either. GetFullPath throws on some malformed paths, and that exception goes to
        /// the caller.
        /// </summary>
        internal static bool IsPathInDirectory(string baseDir, string path)
        {
            string root = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                root += Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
        #endregion
    }
}
