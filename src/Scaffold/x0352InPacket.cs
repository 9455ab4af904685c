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
    internal class x0352InPacket : InPacket
    {
        public x0352InPacket(QQClient client, OutPacket outPacket, byte[] data) : base(client, outPacket, data) { }
        public byte[] ImageCode { get; set; }
        public List<string> Urls { get; set; }
        public global::im.cs.cmd0x352.cmd0x352.RspBody cmd0x352_RspBody { get; set; }
    }
}
