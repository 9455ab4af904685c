using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Net;
using System.Data;
using ProtoBuf;
using Robot.Framework;
using Robot.Framework.Entities;
using Robot.Framework.Utils;
using Robot.Framework.SDK;
using Robot.Framework.Packets;
using Robot.Framework.Net;

namespace Robot.Framework
{
    public sealed partial class QQClient
    {
        public QQUser User { get; private set; }
        public RobotConfig Config { get; set; }
        internal SocketConnection connect;
        private readonly object lockSend;
        internal List<NormalIM> normalIMs;
        internal List<ClusterIM> clusterIMs;
        internal ConcurrentDictionary<uint, MessageInfo> sendMsgInfo;
        internal List<ReceiveClusterIMQQEventArgs> ClusterIMCache;
        internal List<object> UpdateCard;
        public static List<QQClient> Clients;
        private int lastImageInterface;
        public Dapper.RobotDb db { get; private set; }
        public event EventHandler<AddMeFriendQQEventArgs> AddMeFriend;
        public event EventHandler<AddMeFriendNeedAuthQQEventArgs> AddMeFriendNeedAuth;
        public event EventHandler<AddMeSubjectQQEventArgs> AddMeSubject;
        public event EventHandler<AddToClusterNeedAuthQQEventArgs> AddToClusterNeedAuth;
        public event EventHandler<AddedToClusterInviteQQEventArgs> AddedToClusterInvite;
        public event EventHandler<CardChangedQQEventArgs> CardChanged;
        public event EventHandler<ClusterAdminChangedQQEventArgs> ClusterAdminChanged;
        public event EventHandler<ClusterEventArgs> ClusterEvent;
        public event EventHandler<ClusterNoticeChangedEventArgs> ClusterNoticeChanged;
        public event EventHandler<KeepAliveQQEventArgs> KeepAlive;
        public event EventHandler<LoginStatusChangedQQEventArgs> LoginStatusChanged;
        public event EventHandler<LoginSuccessedQQEventArgs> LoginSuccessed;
        public event EventHandler<LostConnectionQQEventArgs> LostConnection;
        public event EventHandler<MemberExitClusterQQEventArgs> MemberExitCluster;
        public event EventHandler<RecallEventArgs> RecallEvent;
        public event EventHandler<ReceiveVibrationQQEventArgs> ReceiveVibration;
        public event EventHandler<RedBagEventArgs> RedBagEvent;
        public event EventHandler<RejectJoinClusterQQEventArgs> RejectJoinCluster;
        public event EventHandler<SignatureChangedQQEventArgs> SignatureChanged;
        public event EventHandler<SilencedQQEventArgs> SilencedQQEvent;
        public event EventHandler<StatusChangedQQEventArgs> StatusChanged;
        public event EventHandler<SystemMessageQQEventArgs> SystemMessage;
        public event EventHandler<QQLevelQQEventArgs> QQLevel;
        public event EventHandler<VerifyImageQQEventArgs> VerifyImage;
        internal void OnQQPay(object sender, QQPayEventArgs e) { throw new System.NotImplementedException(); }
        private void OnAddedToCluster(AddedToClusterQQEventArgs e) { throw new System.NotImplementedException(); }
        private void OnReceiveNormalIM(uint QQ, string Message, DateTime SendTime, FontStyle FontStyle) { throw new System.NotImplementedException(); }
        private void OnReceiveClusterIM(Cluster cluster, ClusterMember member, string Message, DateTime SendTime, uint Sequence, uint MessageId, FontStyle FontStyle) { throw new System.NotImplementedException(); }
        private void OnReceiveSubjectIM(uint ClusterId, uint QQ, string Message, DateTime SendTime, FontStyle FontStyle) { throw new System.NotImplementedException(); }
        private void OnReceiveTempIM(uint ExternalId, uint QQ, string Message, DateTime SendTime, FontStyle FontStyle) { throw new System.NotImplementedException(); }
        public Cluster GetClusterInfo(uint ClusterId, int Timeout = 0) { throw new System.NotImplementedException(); }
        public Cluster GetClusterInfo(uint ClusterId, uint Next, int Timeout) { throw new System.NotImplementedException(); }
        public void GetGroupInfoEn(uint ExternalId) { throw new System.NotImplementedException(); }
        public void SearchGroupMembers(uint ExternalId) { throw new System.NotImplementedException(); }
        private static int GetBkn(string skey) { throw new System.NotImplementedException(); }
        private static string GetGtk(string skey) { throw new System.NotImplementedException(); }
        public List<QunSysMsg> GetQunSysMsg() { throw new System.NotImplementedException(); }
        private string GetSigT(uint QQ) { throw new System.NotImplementedException(); }
        public void Logout() { throw new System.NotImplementedException(); }
        private void StartKeepAlive() { throw new System.NotImplementedException(); }
        private void StartClientKey() { throw new System.NotImplementedException(); }
        private void StartShieldingTest() { throw new System.NotImplementedException(); }
        private void UpdateCookie() { throw new System.NotImplementedException(); }
        public bool Favorite(uint QQ, int Count) { throw new System.NotImplementedException(); }
        public string RemoveMember(uint ExternalId, uint QQ, bool Black, bool Web) { throw new System.NotImplementedException(); }
        public bool SendAudio(uint QQ, string Uri) { throw new System.NotImplementedException(); }
        private string GetNameCache(uint QQ) { throw new System.NotImplementedException(); }
        public string SendMessage(uint QQ, string Message, FontStyle FontStyle = null, bool IsReplace = true) { throw new System.NotImplementedException(); }
    }
}
