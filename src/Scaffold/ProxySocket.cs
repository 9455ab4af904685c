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

namespace Org.Mentalis.Network.ProxySocket
{
    public class ProxySocket : System.Net.Sockets.Socket
    {
        public ProxySocket(System.Net.Sockets.AddressFamily a, System.Net.Sockets.SocketType s, System.Net.Sockets.ProtocolType p) : base(a, s, p) { }
    }
}
