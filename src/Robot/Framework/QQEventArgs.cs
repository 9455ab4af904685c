/*
 * Carries the user and one typed incoming and one typed outgoing packet as event data. All three
 * values are set once in the constructor and cannot be changed from outside afterwards.
 */
using Robot.Framework.Packets;
using System;

namespace Robot.Framework
{
    internal class QQEventArgs<I, O> : EventArgs
        where I : InPacket
        where O : OutPacket
    {
        public QQEventArgs(QQUser user, I inPacket, O outPacket)
        {
            this.user = user;
            this.inPacket = inPacket;
            this.outPacket = outPacket;
        }

        public I inPacket { get; private set; }
        public O outPacket { get; private set; }
        public QQUser user { get; private set; }
    }
}
