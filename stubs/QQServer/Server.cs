// Stand-in for the QQ protocol server, which can't be reached from here. A plain UDP server on
// 127.0.0.1: it frames and encrypts as the client's OutPacket/InPacket fix it, reads each request
// by the layout its packet class documents, answers from its State and the request, and relays
// what one account does to the accounts it concerns as the pushes the client parses.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Robot.Framework.Utils;

namespace QQServer
{
    /// <summary>Marks the method that answers one command.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class HandlesAttribute : Attribute
    {
        public ushort Command { get; }
        public HandlesAttribute(ushort command) { Command = command; }
    }

    /// <summary>Marks the method that answers one sub-command of the group command 0x0002.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ClusterSubAttribute : Attribute
    {
        public byte Sub { get; }
        public ClusterSubAttribute(byte sub) { Sub = sub; }
    }

    /// <summary>One decrypted request.</summary>
    public class Request
    {
        public Account Account { get; set; }
        public ushort Command { get; set; }
        public ushort Sequence { get; set; }
        public ByteBuffer Body { get; set; }
        public IPEndPoint From { get; set; }
        public uint QQ => Account.QQ;
    }

    public partial class Server : IDisposable
    {
        public State State { get; }
        public int Port => ((IPEndPoint)udp.Client.LocalEndPoint).Port;
        public Action<string> Log { get; set; } = Console.WriteLine;

        private readonly UdpClient udp;
        private readonly Dictionary<ushort, MethodInfo> handlers;
        /// <summary>Where each logged-in account was last seen.</summary>
        private readonly ConcurrentDictionary<uint, IPEndPoint> online = new ConcurrentDictionary<uint, IPEndPoint>();
        private static int pushSeq = new Random().Next(0x7FFF);
        private volatile bool closed;

        public Server(State state, int port)
        {
            State = state;
            udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, port));
            handlers = typeof(Server).GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(m => m.GetCustomAttribute<HandlesAttribute>() != null)
                .ToDictionary(m => m.GetCustomAttribute<HandlesAttribute>().Command);
        }

        public Server Start()
        {
            new Thread(Loop) { IsBackground = true, Name = "QQServer" }.Start();
            return this;
        }

        public bool IsOnline(uint qq) => online.ContainsKey(qq);

        private void Loop()
        {
            while (!closed)
            {
                try
                {
                    IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                    byte[] frame = udp.Receive(ref from);
                    Handle(frame, from);
                }
                catch (Exception ex)
                {
                    if (closed) return;
                    Log("error: " + ex);
                }
            }
        }

        private void Handle(byte[] frame, IPEndPoint from)
        {
            if (frame.Length < 16 || frame[0] != 0x02) return;
            ByteBuffer head = new ByteBuffer(frame);
            head.ReadByte();
            head.ReadUInt16();
            ushort command = head.ReadUInt16();
            ushort sequence = head.ReadUInt16();
            Account account = State.Account(head.ReadUInt32());
            if (account == null) return;
            // OutPacket: 22-byte head, 30 for the commands whose BuildHead is 19 bytes long.
            int headLength = command == 0x0388 || command == 0x03E3 || command == 0x03F7 || command == 0x03FA ? 30 : 22;
            byte[] body = new Crypter().Decrypt(frame.Skip(headLength).Take(frame.Length - headLength - 1).ToArray(), account.Key);
            if (body == null)
            {
                Log(string.Format("{0}: 0x{1:X4} decrypt failed", account.QQ, command));
                return;
            }
            MethodInfo handler;
            if (!handlers.TryGetValue(command, out handler))
            {
                Log(string.Format("{0}: 0x{1:X4} not answered", account.QQ, command));
                return;
            }
            Request request = new Request { Account = account, Command = command, Sequence = sequence, Body = new ByteBuffer(body), From = from };
            byte[] reply;
            lock (State) reply = (byte[])handler.Invoke(this, new object[] { request });
            if (reply != null) Send(from, account, command, sequence, reply);
        }

        /// <summary>InPacket: u8 02 | u16 source | u16 command | u16 sequence | u32 QQ | 3 bytes | TEA(session key, body) | u8 03.</summary>
        private void Send(IPEndPoint to, Account account, ushort command, ushort sequence, byte[] body)
        {
            byte[] frame = new ByteBuffer().Write((byte)0x02).Write((ushort)0x3955).Write(command).Write(sequence).Write(account.QQ)
                .Write(new byte[3]).Write(new Crypter().Encrypt(body, account.Key)).Write((byte)0x03).ToArray();
            if (!closed) udp.Send(frame, frame.Length, to);
        }

        /// <summary>Sends an unsolicited frame with a fresh sequence to an account that is logged in.</summary>
        public bool Push(uint qq, ushort command, byte[] body)
        {
            IPEndPoint to;
            if (!online.TryGetValue(qq, out to)) return false;
            Send(to, State.Account(qq), command, (ushort)(Interlocked.Increment(ref pushSeq) & 0x7FFF), body);
            return true;
        }

        /// <summary>0x0017 push: u32 Sender | u32 Receiver | u32 Seq | 4 bytes IP | u16 port | u16 Type | body.</summary>
        public bool Push17(uint to, uint sender, ushort type, byte[] body)
        {
            return Push(to, 0x0017, new ByteBuffer().Write(sender).Write(to).Write((uint)Interlocked.Increment(ref pushSeq))
                .Write(new byte[] { 127, 0, 0, 1 }).Write((ushort)Port).Write(type).Write(body).ToArray());
        }

        /// <summary>0x0002: the body starts with the sub-command byte; replies start "sub | ReplyCode".</summary>
        [Handles(0x0002)]
        private byte[] Cluster(Request r)
        {
            byte sub = r.Body.ReadByte();
            MethodInfo m = typeof(Server).GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(x => x.GetCustomAttribute<ClusterSubAttribute>()?.Sub == sub);
            if (m == null)
            {
                Log(string.Format("{0}: 0x0002 sub 0x{1:X2} not answered", r.QQ, sub));
                return null;
            }
            return (byte[])m.Invoke(this, new object[] { r });
        }

        /// <summary>The client's acknowledgements of pushes need no answer.</summary>
        [Handles(0x0017)]
        private byte[] Ack17(Request r) => null;

        [Handles(0x00CE)]
        private byte[] AckCE(Request r) => null;

        public void Dispose()
        {
            closed = true;
            udp.Close();
            lock (typeof(Server)) if (web == this) web = null;
        }
    }
}
