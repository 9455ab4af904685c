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
    internal class OfflineFile
    {
        public OfflineFile(QQUser user, IPAddress ip, string token, string md5, byte[] fileData) { }
        public bool Upload(int timeout) { throw new System.NotImplementedException(); }
    }
}
