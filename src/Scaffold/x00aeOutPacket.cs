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
    internal class x00aeOutPacket : OutPacket
    {
        public x00aeOutPacket(QQClient client) : base(client, QQCommand.Command00AE) { }
        public string Code { get; set; }
        public uint QQ { get; set; }
        public string QQSession { get; set; }
        public ushort Type { get; set; }
    }
}
