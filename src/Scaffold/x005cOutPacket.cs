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
    internal class x005cOutPacket : OutPacket
    {
        public x005cOutPacket(QQClient client) : base(client, QQCommand.Command005C) { }
        public byte Cmd { get; set; }
        public List<uint> QQ { get; set; }
    }
}
