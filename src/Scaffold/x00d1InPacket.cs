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
    internal class x00d1InPacket : InPacket
    {
        public x00d1InPacket(QQClient client, OutPacket outPacket, byte[] data) : base(client, outPacket, data) { }
    }
}
