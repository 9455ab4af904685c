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

namespace Robot.Framework.SDK
{
    public class SilencedQQEventArgs : EventArgs
    {
        public Cluster Cluster { get; set; }
        public ClusterMember ClusterMember { get; set; }
        public ClusterMember ClusterMemberAdmin { get; set; }
        public uint QQ { get; set; }
        public uint Time { get; set; }
    }
}
