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
    internal class x0129OutPacket : OutPacket
    {
        public x0129OutPacket(QQClient client) : base(client, QQCommand.Command0129) { }
        public string FileName { get; set; }
        public uint FileSize { get; set; }
        public uint QQ { get; set; }
        public x0129SubCommand SubCommand { get; set; }
        public byte[] md5 { get; set; }
    }
}
