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
    internal class x00ceInPacket : InPacket
    {
        public x00ceInPacket(QQClient client, OutPacket outPacket, byte[] data) : base(client, outPacket, data) { }
        public NormalIM Message { get; set; }
        public uint Sender { get; set; }
        public TempSession Session { get; set; }
        public x00ceSubCommand Type { get; set; }
    }
}
