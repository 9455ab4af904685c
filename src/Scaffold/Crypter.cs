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
    public class Crypter
    {
        public byte[] Encrypt(byte[] data, byte[] key) { throw new System.NotImplementedException(); }
        public byte[] Decrypt(byte[] data, byte[] key) { throw new System.NotImplementedException(); }
    }
}
