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
    internal class UnknownOutPacket : OutPacket
    {
        public UnknownOutPacket(QQClient client, QQCommand command) : base(client, command) { }
        public ushort Cmd { get; set; }
        public byte[] body { get; set; }
    }
}
