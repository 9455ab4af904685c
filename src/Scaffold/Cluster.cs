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

namespace Robot.Framework.Entities
{
    public class Cluster
    {
        public uint ClusterId { get; set; }
        public uint ExternalId { get; set; }
        public uint Creator { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Notice { get; set; }
        public DateTime LastMembersTime { get; set; }
        public uint Offset { get; set; }
        public uint Silenced { get; set; }
        public Dictionary<string, string> levelname { get; set; }
        public List<ClusterMember> members { get; set; }
        public byte[] x7aToken { get; set; }
        internal List<ClusterMember> ReadCard(ByteBuffer buf) { throw new System.NotImplementedException(); }
        internal void ReadInfo(ByteBuffer buf) { throw new System.NotImplementedException(); }
        internal void ReadMember(ByteBuffer buf) { throw new System.NotImplementedException(); }
        internal void ReadMemberInfo(ByteBuffer buf) { throw new System.NotImplementedException(); }
    }
}
