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
    internal class x00e2OutPacket : OutPacket
    {
        public x00e2OutPacket(QQClient client) : base(client, QQCommand.Command00E2) { }
        public uint ExternalId { get; set; }
        public FontStyle FontStyle { get; set; }
        public NormalIM Message { get; set; }
        public NormalIMType MsgType { get; set; }
        public uint Receive { get; set; }
        public byte[] Token { get; set; }
        public byte[] TokenAE { get; set; }
    }
}
