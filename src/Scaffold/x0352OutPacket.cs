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
    internal class x0352OutPacket : OutPacket
    {
        public x0352OutPacket(QQClient client) : base(client, QQCommand.Command0352) { }
        public byte[] FileData { get; set; }
        public uint FromQQ { get; set; }
        public bool ReadFile() { throw new System.NotImplementedException(); }
        public uint ReceiveQQ { get; set; }
        public int height { get; set; }
        public int width { get; set; }
        public bool isLongMsg { get; set; }
        public byte[] md5 { get; set; }
        public byte subcmd { get; set; }
        public string token { get; set; }
        public string uri { get; set; }
    }
}
