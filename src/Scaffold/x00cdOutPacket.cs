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

namespace Robot.Framework.Packets
{
    internal class x00cdOutPacket : OutPacket
    {
        public x00cdOutPacket(QQClient client) : base(client, QQCommand.Command00CD) { }
        public NormalIM Message { get; set; }
        public uint MessageId { get; set; }
        public NormalIMType MsgType { get; set; }
        public uint Receive { get; set; }
    }
}
