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
    internal class x0067OutPacket : OutPacket
    {
        public x0067OutPacket(QQClient client) : base(client, QQCommand.Command0067) { }
        public List<uint> QQ { get; set; }
        public string Signature { get; set; }
        public SignatureSubCmd SubCommand { get; set; }
    }
}
