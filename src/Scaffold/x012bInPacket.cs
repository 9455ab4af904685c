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
    internal class x012bInPacket : InPacket
    {
        public x012bInPacket(QQClient client, OutPacket outPacket, byte[] data) : base(client, outPacket, data) { }
        public string Guid { get; set; }
        public string IP { get; set; }
        public byte[] Key { get; set; }
        public string Message { get; set; }
        public ushort Port { get; set; }
        public byte ReplyCode { get; set; }
        public byte[] Token { get; set; }
    }
}
