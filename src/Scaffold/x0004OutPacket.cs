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
    internal class x0004OutPacket : OutPacket
    {
        public x0004OutPacket(QQClient client) : base(client, QQCommand.Command0004) { }
        public byte[] Token { get; set; }
        public byte AddMe { get; set; }
        public string Address { get; set; }
        public string Email { get; set; }
        public string EnName { get; set; }
        public string Guxiang { get; set; }
        public string HomePage { get; set; }
        public string Intro { get; set; }
        public string Mobile { get; set; }
        public string Name { get; set; }
        public string NickName { get; set; }
        public string Phone { get; set; }
    }
}
