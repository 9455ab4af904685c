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

namespace Robot.Framework.Utils
{
    public static class ByteArrayExtensions
    {
        public static string ToHex(this byte[] bs, string NewLine = "", string separator = "{0} ") { throw new System.NotImplementedException(); }
        public static byte[] ToBytes(this string hexStr) { throw new System.NotImplementedException(); }
    }
}
