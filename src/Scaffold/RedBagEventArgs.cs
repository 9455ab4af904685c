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

namespace Robot.Framework.SDK
{
    public class RedBagEventArgs : EventArgs
    {
        public uint ExternalId { get; set; }
        public uint QQ { get; set; }
        public string Id { get; set; }
        public string Memo { get; set; }
        public string Type { get; set; }
        public string key1 { get; set; }
        public string key2 { get; set; }
        public string pc_authkey { get; set; }
        public int RedBagType { get; set; }
    }
}
