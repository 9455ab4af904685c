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

namespace Robot.Framework
{
    internal class LoginReq
    {
        public int cmd { get; set; }
        public Guid UserId { get; set; }
        public uint QQ { get; set; }
        public string Password { get; set; }
    }
}
