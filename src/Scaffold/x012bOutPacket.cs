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
    internal class x012bOutPacket : OutPacket
    {
        public x012bOutPacket(QQClient client) : base(client, QQCommand.Command012B) { }
        public string File { get; set; }
        public string Guid { get; set; }
        public byte[] Key { get; set; }
        public uint QQ { get; set; }
        public x012bSubCommand SubCommand { get; set; }
        public byte[] md5 { get; set; }
    }
}
