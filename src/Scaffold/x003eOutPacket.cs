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
    internal class x003eOutPacket : OutPacket
    {
        public x003eOutPacket(QQClient client) : base(client, QQCommand.Command003E) { }
        public uint NextQQ { get; set; }
        public uint QQ { get; set; }
        public string Remark { get; set; }
        public x003eSubCommand SubCommand { get; set; }
    }
}
