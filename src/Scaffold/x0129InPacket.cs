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
    internal class x0129InPacket : InPacket
    {
        public x0129InPacket(QQClient client, OutPacket outPacket, byte[] data) : base(client, outPacket, data) { }
        public System.Net.IPAddress ServerIP { get; set; }
        public x0129SubCommand SubCommand { get; set; }
        public byte[] len0130Token { get; set; }
        public byte[] len25Token { get; set; }
        public byte[] len40Token { get; set; }
    }
}
