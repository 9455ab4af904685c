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
    internal class x01dcInPacket : InPacket
    {
        public x01dcInPacket(QQClient client, OutPacket outPacket, byte[] data) : base(client, outPacket, data) { }
        public uint ExternalId { get; set; }
        public DateTime ModifyTime { get; set; }
        public string Notice { get; set; }
        public uint QQ { get; set; }
        public string Title { get; set; }
    }
}
