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
    internal class x00a8OutPacket : OutPacket
    {
        public x00a8OutPacket(QQClient client) : base(client, QQCommand.Command00A8) { }
        public AddFriendAuthSubCmd Agree { get; set; }
        public string Message { get; set; }
        public uint QQ { get; set; }
        public byte[] x18token { get; set; }
        public byte[] x20token { get; set; }
    }
}
