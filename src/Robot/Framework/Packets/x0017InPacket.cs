/*
 * Parses the body of an incoming 0x0017 notice: a fixed header of sender, receiver, sequence,
 * sender address, port and sub-command, then a layout chosen by the sub-command. Each case reads
 * its own fields into the public properties. Cluster, member, friend and subject cases look up the
 * cached object on user and build a new one when none matches. Several cases also change that
 * cached state: they add or remove clusters, remove members or subjects, flip a member's admin
 * bit, set mute times and append join tokens to user.Tokens. Handlers read the filled properties
 * after ParseBody, and only the header and the matched case's properties are set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.Net;
using Robot.Framework.Utils;
using Robot.Framework.Entities;
using ProtoBuf;
using Robot.Framework.SDK;

namespace Robot.Framework.Packets
{
    class x0017InPacket : InPacket
    {
        /// <summary>
        /// Header field read first. Most cluster cases use it as the cluster id for the lookup, and
        /// 00BB uses it as the number of the one asking to add.
        /// </summary>
        public uint Sender { get; set; }
        public uint Receiver { get; set; }
        public uint Seq { get; set; }
        /// <summary>
        /// Kept as the four raw bytes from the packet, not converted to an IPAddress.
        /// </summary>
        public byte[] SenderIP { get; set; }
        public ushort SenderPort { get; set; }
        /// <summary>
        /// Picks the body layout in ParseBody. A value with no case is only logged in hex.
        /// </summary>
        public x0017SubCommand Type { get; set; }
        public NormalIM Message { get; set; }
        public ClusterIM ClusterMessage { get; set; }
        public Friend Friend { get; set; }
        public AddMeFriendNeedAuthQQEventArgs AddMeFriendNeedAuth { get; set; }
        /// <summary>
        /// Set by 0041, 00D0, 020C and 02DC. In 02DC it first holds the admin number and is then
        /// overwritten with the muted member's number.
        /// </summary>
        public uint QQ { get; set; }
        /// <summary>
        /// Mute length from 02DC. With member number 0 it is copied to the cluster's Silenced,
        /// otherwise it sets the member's timestamp.
        /// </summary>
        public uint Time { get; set; }
        public uint JoinTokenQQ { get; set; }
        public string x54Message { get; set; }
        public string x54Key { get; set; }
        public byte[] x54Token { get; set; }
        public string x56Message { get; set; }
        public byte[] x56token { get; set; }
        public string ClusterTokenText { get; set; }
        /// <summary>
        /// Set by 0022. Only the value 3 has an admin number after it in the body.
        /// </summary>
        public byte x22Type { get; set; }
        public string x30Message { get; set; }
        public IPAddress x30ServerIP { get; set; }
        public IPAddress x30ClientIP { get; set; }
        /// <summary>
        /// Both tokens come from 002E and 0057, but only x57Token20 is stored in user.Tokens.
        /// </summary>
        public byte[] x57Token20 { get; set; }
        public byte[] x57Token30 { get; set; }
        /// <summary>
        /// Built only by 002D, holding the cluster, the time, the acting number and the XML text.
        /// </summary>
        public ClusterEventArgs Event { get; set; }
        public ClusterMember ClusterMember { get; set; }
        public ClusterMember ClusterMemberInviter { get; set; }
        public Cluster Cluster { get; set; }
        public Subject Subject { get; set; }
        public ClusterMember ClusterMemberAdmin { get; set; }
        public uint PostIndex { get; set; }
        /// <summary>
        /// In 020C, 3 carries a creation time and member list and 2 carries nothing more. In 02DC,
        /// 12 is a mute, while 16 and 17 carry protobuf blocks.
        /// </summary>
        public byte SubType { get; set; }
        public DateTime CreateTime { get; set; }
        /// <summary>
        /// Built only for 020C subtype 3. Its first entry is QQ, followed by the numbers read from
        /// the body.
        /// </summary>
        public List<uint> Members { get; set; }
        public byte[] AudioToken { get; set; }
        public string AudioFileName { get; set; }
		public string SignMessage { get; set; }
        /// <summary>
        /// True when the byte after the member number in 0021 is 3.
        /// </summary>
        public bool IsInvite { get; private set; }

        /// <summary>
        /// Protobuf layout for the token of 02DC subtype 16. The ProtoMember numbers are field
        /// numbers on the wire, and fields not listed are skipped by the serializer.
        /// </summary>
        [ProtoContract]
        internal class RedBagInfo
        {
            [ProtoMember(1)]
            public int Version { get; set; }
            [ProtoMember(2)]
            public int Status { get; set; }
            [ProtoMember(4)]
            public uint Id { get; set; }
            [ProtoMember(9)]
            public RedBagDetail Detail { get; set; }
        }
        [ProtoContract]
        internal class RedBagDetail
        {
            [ProtoMember(2)]
            public uint Amount { get; set; }
            [ProtoMember(3)]
            public uint Count { get; set; }
            [ProtoMember(10)]
            public ClusterIM.redbag17 Extra { get; set; }
        }
        /// <summary>
        /// Protobuf layout for the token of 02DC subtype 17. Detail nests the QQ and a Timing pair
        /// of Time and MessageId.
        /// </summary>
        [ProtoContract]
        internal class RecallPB
        {
            [ProtoMember(4)]
            public uint ExternalId { get; set; }
            [ProtoMember(11)]
            public RecallDetail Detail { get; set; }

            [ProtoContract]
            internal class RecallDetail
            {
                [ProtoMember(1)]
                public uint QQ { get; set; }
                [ProtoMember(3)]
                public RecallTiming Timing { get; set; }

                [ProtoContract]
                internal class RecallTiming
                {
                    [ProtoMember(2)]
                    public uint Time { get; set; }
                    [ProtoMember(3)]
                    public uint MessageId { get; set; }
                }
            }
        }
        /// <summary>
        /// Set only by 02DC subtype 17 and left null otherwise.
        /// </summary>
        internal RecallPB recallPB { get; set; }

        public x0017InPacket(QQClient client, OutPacket outPacket, byte[] buffer) : base(client, outPacket, buffer)
        {
        }
        /// <summary>
        /// Reads the 20-byte header in fixed order (4+4+4+4+2+2), then switches on Type. Every read
        /// advances the one shared buffer position, so each case must read its fields in packet
        /// order, and adding or dropping a read shifts every later field.
        /// </summary>
        public override void ParseBody()
        {
            ByteBuffer bodyBuffer = new ByteBuffer(Data);
            this.Sender = bodyBuffer.ReadUInt32();
            this.Receiver = bodyBuffer.ReadUInt32();
            this.Seq = bodyBuffer.ReadUInt32();
            this.SenderIP = bodyBuffer.ReadBytes(4);
            this.SenderPort = bodyBuffer.ReadUInt16();
            this.Type = (x0017SubCommand)bodyBuffer.ReadUInt16();
            switch (Type)
            {
                case x0017SubCommand.Option0009:
                case x0017SubCommand.Option000A:
                    // Two bytes are skipped, then NormalIM reads the rest from the current
                    // position, with Command passed along.
                    bodyBuffer.ReadBytes(2);
                    Message = new NormalIM(client);
                    Message.Read(client, bodyBuffer, this.Command);
                    break;
                case x0017SubCommand.Option0021:
                    {
                        // Most cases read and drop this two-byte field and token, which sit
                        // between the header and the cluster's external id.
                        bodyBuffer.ReadUInt16();
                        bodyBuffer.ReadToken();
                        uint eid = bodyBuffer.ReadUInt32();
                        // When no cached cluster matches, a stand-alone one is built and not added
                        // to user.Clusters, so the member added below lives only on that copy.
                        Cluster = user.Clusters.FirstOrDefault(c => c.ClusterId == Sender);
                        if (Cluster == null)
                            Cluster = new Cluster() { ClusterId = Sender, ExternalId = eid };
                        bodyBuffer.ReadByte();
                        uint qq = bodyBuffer.ReadUInt32();
                        this.ClusterMember = this.Cluster.members.FirstOrDefault(m => m.QQ == qq);
                        if (this.ClusterMember == null)
                        {
                            this.ClusterMember = new ClusterMember { QQ = qq };
                            this.Cluster.members.Add(this.ClusterMember);
                        }
                        // The byte after the member decides IsInvite. The second number becomes
                        // ClusterMemberAdmin and, unlike the first, is never added to the member
                        // list.
                        IsInvite = bodyBuffer.ReadByte() == 3;
                        qq = bodyBuffer.ReadUInt32();
                        this.ClusterMemberAdmin = this.Cluster.members.FirstOrDefault(m => m.QQ == qq);
                        if (this.ClusterMemberAdmin == null)
                            this.ClusterMemberAdmin = new ClusterMember { QQ = qq };
                        break;
                    }
                case x0017SubCommand.Option0022:
                    {
                        bodyBuffer.ReadUInt16();
                        bodyBuffer.ReadToken();
                        uint eid = bodyBuffer.ReadUInt32();
                        bodyBuffer.ReadByte();
                        this.Cluster = user.Clusters.FirstOrDefault(c => c.ClusterId == this.Sender);
                        if (this.Cluster == null)
                            this.Cluster = new Cluster { ClusterId = this.Sender, ExternalId = eid };
                        uint qq = bodyBuffer.ReadUInt32();
                        this.x22Type = bodyBuffer.ReadByte();
                        this.ClusterMember = this.Cluster.members.FirstOrDefault(cm => cm.QQ == qq);
                        // If the number is the user's own, the whole cluster is removed from the
                        // cache and ClusterMember stays as looked up, possibly null. Otherwise a
                        // known member is removed from the cluster, and an unknown one is built
                        // only so handlers have a number.
                        if (qq == user.QQ)
                            user.Clusters.Remove(Cluster);
                        else if (this.ClusterMember != null)
                            this.Cluster.members.Remove(this.ClusterMember);
                        else
                            this.ClusterMember = new ClusterMember { QQ = qq };
                        // Only type 3 has a trailing admin number. Other types end after the type
                        // byte.
                        if (x22Type == 3)
                        {
                            qq = bodyBuffer.ReadUInt32();
                            this.ClusterMemberAdmin = this.Cluster.members.FirstOrDefault(cm => cm.QQ == qq);
                            if (this.ClusterMemberAdmin == null)
                                this.ClusterMemberAdmin = new ClusterMember { QQ = qq };
                        }
                        break;
                    }
                case x0017SubCommand.Option002B:
                    {
                        bodyBuffer.ReadUInt16();
                        bodyBuffer.ReadToken();
                        this.ClusterMessage = new ClusterIM(client);
                        this.ClusterMessage.ClusterId = this.Sender;
                        this.ClusterMessage.Read2b(bodyBuffer);
                        // The lookup uses ClusterMessage.ClusterId after Read2b has run. Neither
                        // the cluster nor the member built on a miss is cached.
                        this.Cluster = user.Clusters.FirstOrDefault(c => c.ClusterId == this.ClusterMessage.ClusterId);
                        if (this.Cluster == null)
                            this.Cluster = new Cluster { ClusterId = this.Sender };
                        this.ClusterMember = Cluster.members.FirstOrDefault(cm => cm.QQ == this.ClusterMessage.Sender);
                        if (this.ClusterMember == null)
                            this.ClusterMember = new ClusterMember { QQ = this.ClusterMessage.Sender };
                        break;
                    }
                case x0017SubCommand.Option002C:
                    {
                        bodyBuffer.ReadUInt16();
                        bodyBuffer.ReadToken();
                        uint eid = bodyBuffer.ReadUInt32();

                        this.Cluster = user.Clusters.FirstOrDefault(c => c.ClusterId == this.Sender);
                        // A known cluster takes the role-change layout. Otherwise the same sender
                        // is looked up as a subject, and a sender that matches neither reads
                        // nothing more.
                        if (this.Cluster != null)
                        {
                            bodyBuffer.ReadByte();
                            byte mode = bodyBuffer.ReadByte();
                            uint qq = bodyBuffer.ReadUInt32();
                            this.ClusterMember = this.Cluster.members.FirstOrDefault(cm => cm.QQ == qq);
                            if (this.ClusterMember == null)
                            {
                                // An unknown member is logged, and a stand-alone member is built
                                // so the role update and handlers still have a number.
                                QQLog.Write("{0}\r\n{1}", Command, Data.ToHex("", "{0} "));
                                this.ClusterMember = new ClusterMember { QQ = qq };
                            }
                            // Mode 1 sets the admin bit of the role, any other mode clears it;
                            // the other bits are kept.
                            if (mode == 1)
                                ClusterMember.Role |= mode;
                            else
                                ClusterMember.Role &= 0xFE;
                            bodyBuffer.ReadByte();
                        }
                        else
                        {
                            this.Subject = user.Subjects.FirstOrDefault(t => t.ClusterId == this.Sender);
                            if (this.Subject != null)
                            {
                                byte type = bodyBuffer.ReadByte();
                                // Type 2 is a removal. The user's own number drops the whole
                                // subject from user.Subjects, and any other number is removed from
                                // the subject's Members.
                                if (type == 2)
                                {
                                    uint qq = bodyBuffer.ReadUInt32();
                                    if (qq == user.QQ)
                                        user.Subjects.Remove(this.Subject);
                                    else
                                        this.Subject.Members.Remove(qq);
                                }
                            }
                        }
                        break;
                    }
                case x0017SubCommand.Option002D:
                    {
                        bodyBuffer.ReadUInt16();
                        bodyBuffer.ReadToken();
                        uint eid = bodyBuffer.ReadUInt32();
                        this.Event = new ClusterEventArgs();
                        this.Cluster = user.Clusters.FirstOrDefault(c => c.ClusterId == this.Sender);
                        if (this.Cluster == null)
                        {
                            this.Cluster = new Cluster { ClusterId = this.Sender, ExternalId = eid };
                        }
                        this.Event.Cluster = this.Cluster;
                        // Fixed five-byte gaps are skipped before the time and before the acting
                        // number.
                        bodyBuffer.ReadBytes(5);
                        this.Event.DateTime = bodyBuffer.ReadDateTime();
                        bodyBuffer.ReadBytes(5);
                        this.Event.QQ = bodyBuffer.ReadUInt32();
                        // The length includes the two-byte field read next, so the XML is len - 2
                        // bytes. For example, len 42 gives 40 bytes, decoded as UTF-8.
                        uint len = bodyBuffer.ReadUInt16();
                        bodyBuffer.ReadUInt16();
                        this.Event.XML = Encoding.UTF8.GetString(bodyBuffer.ReadBytes(len - 2));

                        break;
                    }
                case x0017SubCommand.Option002F:
                    {
                        bodyBuffer.ReadUInt16();
                        bodyBuffer.ReadToken();
                        uint eid = bodyBuffer.ReadUInt32();
                        this.Cluster = user.Clusters.FirstOrDefault(c => c.ClusterId == this.Sender);
                        if (this.Cluster == null)
                        {
                            this.Cluster = new Robot.Framework.Entities.Cluster { ClusterId = this.Sender, ExternalId = eid };
                        }
                        // Ten bytes are skipped to reach the post index, and nothing else is read.
                        bodyBuffer.ReadBytes(10);
                        this.PostIndex = bodyBuffer.ReadUInt32();
                        break;
                    }
                case x0017SubCommand.Option0030:
                    bodyBuffer.ReadUInt16();
                    bodyBuffer.ReadToken();
                    bodyBuffer.ReadByte();
                    // A one-byte length bounds the message to at most 255 bytes. Two addresses
                    // follow, each built from a 32-bit integer.
                    byte msglen = bodyBuffer.ReadByte();
                    this.x30Message = bodyBuffer.ReadUTF8String(msglen);
                    this.x30ServerIP = new IPAddress(bodyBuffer.ReadUInt32());
                    this.x30ClientIP = new IPAddress(bodyBuffer.ReadUInt32());
                    break;
                case x0017SubCommand.Option0041:
                    {
                        bodyBuffer.ReadUInt16();
                        bodyBuffer.ReadToken();
                        this.QQ = bodyBuffer.ReadUInt32();
                        // An unknown friend is built stand-alone rather than added to
                        // user.Friends, and its Signature is then filled from the body.
                        this.Friend = user.Friends.FirstOrDefault(f => f.QQ == this.QQ);
                        if (this.Friend == null)
                            this.Friend = new Robot.Framework.Entities.Friend { QQ = this.QQ };
                        this.Friend.Signature.Read41(bodyBuffer);
                        break;
                    }
                case x0017SubCommand.Option0052:
                    bodyBuffer.ReadUInt16();
                    bodyBuffer.ReadToken();
                    this.ClusterMessage = new ClusterIM(client);
                    this.ClusterMessage.ClusterId = this.Sender;
                    this.ClusterMessage.Read52(bodyBuffer);
                    // The lock makes the lookup and the add one step for any other code that locks
                    // user.Clusters. Unlike 002B, a cluster first seen in a message is cached
                    // here.
                    lock (user.Clusters)
                    {
                        this.Cluster = user.Clusters.FirstOrDefault(c => c.ClusterId == this.ClusterMessage.ClusterId);
                        if (this.Cluster == null)
                        {
                            this.Cluster = new Robot.Framework.Entities.Cluster { ClusterId = this.Sender };
                            user.Clusters.Add(this.Cluster);
                        }
                    }
                    this.ClusterMember = Cluster.members.FirstOrDefault(cm => cm.QQ == this.ClusterMessage.Sender);
                    if (this.ClusterMember == null)
                        this.ClusterMember = new ClusterMember { QQ = this.ClusterMessage.Sender };
                    break;
                case x0017SubCommand.Option0053:
                    bodyBuffer.ReadUInt16();
                    bodyBuffer.ReadToken();
                    this.ClusterMessage = new ClusterIM(client);
                    // ClusterId is not set from Sender before Read53, and no cluster or member
                    // lookup follows.
                    this.ClusterMessage.Read53(bodyBuffer);
                    break;
                case x0017SubCommand.Option0054:
                    bodyBuffer.ReadUInt16();
                    bodyBuffer.ReadToken();
                    this.Cluster = user.Clusters.FirstOrDefault(c => c.ClusterId == this.Sender);
                    if (this.Cluster == null)
                        this.Cluster = new Cluster { ClusterId = this.Sender };
                    // The cluster is looked up before the external id is read, so a new one has no
                    // ExternalId and is not cached. The id goes into the token instead.
                    uint eid54 = bodyBuffer.ReadUInt32();
                    bodyBuffer.ReadByte();
                    this.JoinTokenQQ = bodyBuffer.ReadUInt32();
                    // A zero length gives an empty message without reading any bytes.
                    byte x54msglen = bodyBuffer.ReadByte();
                    if (x54msglen > 0)
                        this.x54Message = Encoding.UTF8.GetString(bodyBuffer.ReadBytes(x54msglen));
                    else
                        this.x54Message = string.Empty;
                    this.x54Key = Encoding.UTF8.GetString(bodyBuffer.ReadToken());
                    this.x54Token = bodyBuffer.ReadToken();
                    // Each 0054 packet appends a token, even if an equal one is already present.
                    // The token is keyed by cluster id, external id and JoinTokenQQ.
                    user.Tokens.Add(new Token
                    {
                        Type = 2,
                        ClusterId = this.Cluster.ClusterId,
                        ExternalId = eid54,
                        QQ = this.JoinTokenQQ,
                        TokenData = this.x54Token
                    });
                    break;
                case x0017SubCommand.Option0055:
                    bodyBuffer.ReadUInt16();
                    bodyBuffer.ReadToken();
                    uint eid55 = bodyBuffer.ReadUInt32();
                    bodyBuffer.ReadByte();
                    lock (user.Clusters)
                    {
                        this.Cluster = user.Clusters.FirstOrDefault(c => c.ClusterId == this.Sender);
                        if (this.Cluster == null)
                        {
                            this.Cluster = new Cluster { ClusterId = this.Sender, ExternalId = eid55 };
                            user.Clusters.Add(this.Cluster);
                        }
                    }
                    // The user is the member here, and the number read next becomes
                    // ClusterMemberAdmin. The trailing token is kept as UTF-8 text.
                    this.ClusterMember = new ClusterMember { QQ = user.QQ, Nick = user.NickName };
                    this.ClusterMemberAdmin = new ClusterMember { QQ = bodyBuffer.ReadUInt32() };
                    bodyBuffer.ReadByte();
                    ClusterTokenText = Encoding.UTF8.GetString(bodyBuffer.ReadToken());
                    break;
                case x0017SubCommand.Option0056:
                    {
                        bodyBuffer.ReadBytes(2);
                        bodyBuffer.ReadToken();
                        // This case never consults the cache. The Cluster is always new and
                        // carries only the id and the external id.
                        this.Cluster = new Cluster();
                        this.Cluster.ClusterId = Sender;
                        this.Cluster.ExternalId = bodyBuffer.ReadUInt32();
                        this.ClusterMember = new ClusterMember { QQ = user.QQ, Nick = user.NickName };
                        bodyBuffer.ReadByte();
                        this.ClusterMemberAdmin = new ClusterMember { QQ = bodyBuffer.ReadUInt32() };
                        byte msglen56 = bodyBuffer.ReadByte();
                        this.x56Message = bodyBuffer.ReadUTF8String(msglen56);
                        this.x56token = bodyBuffer.ReadToken();
                    }
                    break;
                case x0017SubCommand.Option002E:
                case x0017SubCommand.Option0057:
                    {
                        bodyBuffer.ReadBytes(2);
                        bodyBuffer.ReadToken();
                        uint eid57 = bodyBuffer.ReadUInt32();
                        this.Cluster = user.Clusters.FirstOrDefault(c => c.ClusterId == this.Sender);
                        if (this.Cluster == null)
                            this.Cluster = new Robot.Framework.Entities.Cluster { ClusterId = this.Sender, ExternalId = eid57 };
                        bodyBuffer.ReadByte();
                        // The mode byte decides the member: mode 4 is the user, and mode 5 reads
                        // the member's number after the four skipped bytes. Any other mode leaves
                        // ClusterMember null and adds no token. Because only mode 5 reads that
                        // number, the admin number sits four bytes earlier in the other modes.
                        byte mode = bodyBuffer.ReadByte();
                        bodyBuffer.ReadBytes(4);
                        if (mode == 4)
                        {
                            this.ClusterMember = new ClusterMember() { QQ = user.QQ, Nick = user.NickName };
                        }
                        else if (mode == 5)
                        {
                            this.ClusterMember = new ClusterMember() { QQ = bodyBuffer.ReadUInt32() };
                        }
                        uint adminQQ = bodyBuffer.ReadUInt32();
                        this.ClusterMemberAdmin = Cluster.members.FirstOrDefault(cm => cm.QQ == adminQQ);
                        if (ClusterMemberAdmin == null)
                        {
                            this.ClusterMemberAdmin = new ClusterMember() { QQ = adminQQ };
                        }
                        bodyBuffer.ReadByte();
                        x57Token20 = bodyBuffer.ReadToken();
                        x57Token30 = bodyBuffer.ReadToken();
                        // The token is keyed by the admin's number in mode 4 and by the member's
                        // number in mode 5. x57Token30 is kept only on the packet.
                        if (mode == 4)
                            user.Tokens.Add(new Token()
                                                {
                                                    Type = 2,
                                                    ClusterId = this.Cluster.ClusterId,
                                                    ExternalId = eid57,
                                                    QQ = this.ClusterMemberAdmin.QQ,
                                                    TokenData = x57Token20,                                                    
                                                }
                        );
                        else if (mode == 5)
                            user.Tokens.Add(new Token()
                            {
                                Type = 2,
                                ClusterId = this.Cluster.ClusterId,
                                ExternalId = eid57,
                                QQ = this.ClusterMember.QQ,
                                TokenData = x57Token20
                            }
                        );
                        break;
                    }
                case x0017SubCommand.Option00D0:
                    {
                        bodyBuffer.ReadBytes(2);
                        bodyBuffer.ReadToken();
                        // The voice type byte is read into a local. The file name and the audio
                        // token are each read with ReadToken.
                        byte VoiceType = bodyBuffer.ReadByte();
                        this.QQ = bodyBuffer.ReadUInt32();
                        this.AudioFileName = Encoding.UTF8.GetString(bodyBuffer.ReadToken());
                        this.AudioToken = bodyBuffer.ReadToken();
                        break;
                    }
                case x0017SubCommand.Option00E7:
                    // Twenty-three bytes are consumed and nothing is stored.
                    bodyBuffer.ReadBytes(7);
                    bodyBuffer.ReadBytes(16);
                    break;
                case x0017SubCommand.Option00BB:
                    bodyBuffer.ReadBytes(2);
                    bodyBuffer.ReadToken();
					bodyBuffer.ReadByte();
                    // The message and the nick each have a one-byte length, with 30 bytes skipped
                    // between them. The requester's number is taken from Sender.
                    byte addlen = bodyBuffer.ReadByte();
                    AddMeFriendNeedAuth = new AddMeFriendNeedAuthQQEventArgs { QQ = this.Sender };
                    AddMeFriendNeedAuth.Message = bodyBuffer.ReadUTF8String(addlen);
                    bodyBuffer.ReadBytes(30);
                    addlen = bodyBuffer.ReadByte();
                    AddMeFriendNeedAuth.Nick = bodyBuffer.ReadUTF8String(addlen);
                    break;
                case x0017SubCommand.Option0210:
					break;
                case x0017SubCommand.Option00BF:
                case x0017SubCommand.Option02DF:
                    break;
                case x0017SubCommand.Option0206:
                    {
                        bodyBuffer.ReadBytes(2);
                        bodyBuffer.ReadToken();
                        bodyBuffer.ReadBytes(3);
                        uint Externalid = bodyBuffer.ReadUInt32();
                        // The lookup is by external id, not by Sender. Cluster stays null when no
                        // cached cluster has that id.
                        this.Cluster = user.Clusters.FirstOrDefault(c => c.ExternalId == Externalid);
                        break;
                    }
                case x0017SubCommand.Option020C:
                    bodyBuffer.ReadBytes(2);
                    bodyBuffer.ReadToken();
                    uint eid20C = bodyBuffer.ReadUInt32();
                    this.SubType = bodyBuffer.ReadByte();
                    this.QQ = bodyBuffer.ReadUInt32();
                    // Subtype 2, and any value other than 3, stops after QQ.
                    switch (this.SubType)
                    {
                        case 2:
                            break;
                        case 3:
                            CreateTime = bodyBuffer.ReadDateTime();
                            ushort Count = bodyBuffer.ReadUInt16();
                            Members = new List<uint>();
                            Members.Add(this.QQ);
                            // The loop stops at Count or when fewer than 4 bytes remain. For
                            // example, Count 5 with 12 bytes left reads 3 numbers, giving Members
                            // 4 entries with QQ first.
                            for (int i = 0; bodyBuffer.Remaining >= 4 && i < Count; i++)
                            {
                                Members.Add(bodyBuffer.ReadUInt32());
                            }
                            break;
                    }
                    break;
                case x0017SubCommand.Option02DC:
                    {
                        bodyBuffer.ReadBytes(2);
                        bodyBuffer.ReadToken();
                        uint Externalid = bodyBuffer.ReadUInt32();
                        // The lookup is by external id. For subtypes other than 12, Cluster may
                        // stay null.
                        this.Cluster = user.Clusters.FirstOrDefault(c => c.ExternalId == Externalid);
                        SubType = bodyBuffer.ReadByte();
                        if (SubType == 12)
                        {
                            bodyBuffer.ReadByte();
                            this.QQ = bodyBuffer.ReadUInt32();
                            // An unknown external id gets a stand-alone cluster, so these lookups
                            // find no member instead of throwing.
                            if (this.Cluster == null)
                                this.Cluster = new Cluster { ClusterId = this.Sender, ExternalId = Externalid };
                            // The first number is the admin, looked up without building a new
                            // member, so ClusterMemberAdmin can be null.
                            this.ClusterMemberAdmin = Cluster.members.FirstOrDefault(t => t.QQ == this.QQ);
                            DateTime = bodyBuffer.ReadDateTime();
                            bodyBuffer.ReadBytes(2);
                            this.QQ = bodyBuffer.ReadUInt32();
                            this.ClusterMember = Cluster.members.FirstOrDefault(t => t.QQ == this.QQ);
                            Time = bodyBuffer.ReadUInt32();
                            // Member number 0 stands for the whole cluster, and Time goes straight
                            // into Silenced.
                            if (this.QQ == 0)
                            {
                                Cluster.Silenced = Time;
                            }
                            else
                            {
                                // A muted member not in the cached list is built stand-alone.
                                if (ClusterMember == null)
                                    ClusterMember = new ClusterMember { QQ = this.QQ };
                                // A nonzero Time is added to GetTimeSpan of the packet's DateTime.
                                // For example, GetTimeSpan giving 1000 with Time 600 stores 1600,
                                // while Time 0 stores 0.
                                ClusterMember.SilencedTimeStamp = Time == 0 ? 0 : (Util.GetTimeSpan(DateTime) + Time);
                            }
                        }
                        else if (SubType == 16)
                        {
                            RedBagInfo rb = Util.PBDeserialize<RedBagInfo>(bodyBuffer.ReadToken());
                        }
                        else if (SubType == 17)
                        {
                            recallPB = Util.PBDeserialize<RecallPB>(bodyBuffer.ReadToken());
                        }
                    }
                    break;
                default:
                    // Command, Type and the hex body are logged, and no field past the header is
                    // set.
                    QQLog.Write("{0} {1}\r\n{2}", this.Command, this.Type, this.Data.ToHex("", "{0} "));
                    break;
            }
        }
    }
}
