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
    internal class CardUpdateRecord<T1, T2, T3, T4>
    {
        public CardUpdateRecord(T1 ExternalId, T2 QQ, T3 Card, T4 Time) { }
        public T1 ExternalId { get; }
        public T2 QQ { get; }
        public T3 Card { get; }
        public T4 Time { get; }
    }
}
