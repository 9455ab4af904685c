/*
 * Tests SocketConnection against a UdpClient on a loopback port that plays the server. The
 * constructor builds a client whose only set state is its user, connects it to that port, and
 * pushes every ReceivePacketEvent into a blocking queue. Frame builds encrypted server frames
 * under the shared session key. ServerReceive records the client's endpoint so that ServerSend can
 * answer, and Next waits for the next queued event. Each UDP test has the client send before the
 * server sends, because clientEnd stays null until a datagram arrives. The TCP test builds its own
 * listener and connection but feeds the same queue.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Threading;
using Robot.Framework;
using Robot.Framework.Net;
using Robot.Framework.Packets;
using Robot.Framework.Utils;
using Xunit;

namespace Robot.Tests
{
    /// <summary>
    /// SocketConnection over loopback UDP; a plain UdpClient plays the QQ server.
    /// </summary>
    public class NetworkTests : IDisposable
    {
        /// <summary>
        /// QQ is written into every frame header and the user, and Key is both the user's session
        /// key and the key Frame encrypts with, so the client can decrypt what the fake server
        /// sends.
        /// </summary>
        static readonly uint QQ = 10001;
        static readonly byte[] Key = Enumerable.Range(1, 16).Select(i => (byte)i).ToArray();

        /// <summary>
        /// Port 0 lets the system pick a free port; the constructor connects the client to whatever
        /// LocalEndPoint turns out to be.
        /// </summary>
        readonly UdpClient server = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        /// <summary>
        /// Events are raised on the connection's receiving side while the test thread waits, so a
        /// BlockingCollection hands them across and lets Next wait with a timeout.
        /// </summary>
        readonly BlockingCollection<QQEventArgs<InPacket, OutPacket>> received = new BlockingCollection<QQEventArgs<InPacket, OutPacket>>();
        readonly QQClient client;
        readonly SocketConnection connect;
        /// <summary>
        /// Filled by ServerReceive from the sender of the last datagram; ServerSend has nowhere to
        /// send until then.
        /// </summary>
        IPEndPoint clientEnd;

        public NetworkTests()
        {
            // Logging is silenced for the test's lifetime, and Dispose sets the hook back to null.
            QQLog.LogEvent = (format, args) => { };
            // A server Receive that gets nothing within 5 s throws instead of hanging the test.
            server.Client.ReceiveTimeout = 5000;
            QQUser user = new QQUser(QQ, "password") { IsUdp = true };
            user.SessionKey = Key;
            // SocketConnection needs only client.User; the QQClient constructor is not used here.
            client = (QQClient)FormatterServices.GetUninitializedObject(typeof(QQClient));
            // The object was never constructed, so User is assigned through reflection.
            typeof(QQClient).GetProperty("User").SetValue(client, user);
            connect = new SocketConnection(client, AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            // Subscribing before Connect means no frame arriving early can be missed.
            connect.ReceivePacketEvent += (s, e) => received.Add(e);
            Assert.True(connect.Connect((IPEndPoint)server.Client.LocalEndPoint));
        }

        public void Dispose()
        {
            connect.Close();
            server.Close();
            QQLog.LogEvent = null;
        }

        /// <summary>
        /// A server frame: 02 | u16 source | u16 command | u16 sequence | u32 QQ | 3 bytes | TEA(session key, body) | 03.
        /// </summary>
        static byte[] Frame(ushort command, ushort sequence, byte[] body)
        {
            // Command and sequence go in big-endian and the two source bytes are fixed. For
            // example, command 0x0391 becomes 0x03, 0x91, and QQ 10001 (0x00002711) becomes 00 00
            // 27 11.
            List<byte> frame = new List<byte> { 0x02, 0x39, 0x55, (byte)(command >> 8), (byte)command, (byte)(sequence >> 8), (byte)sequence,
                (byte)(QQ >> 24), (byte)(QQ >> 16), (byte)(QQ >> 8), (byte)QQ, 0, 0, 0 };
            // The body is encrypted with the same Key the user holds as session key; anything
            // encrypted under another key would not decrypt on the client.
            frame.AddRange(new Crypter().Encrypt(body, Key));
            frame.Add(0x03);
            return frame.ToArray();
        }

        byte[] ServerReceive()
        {
            IPEndPoint from = null;
            byte[] data = server.Receive(ref from);
            // Remembers the client's address and port so later replies go back to it.
            clientEnd = from;
            return data;
        }

        void ServerSend(byte[] frame)
        {
            server.Send(frame, frame.Length, clientEnd);
        }

        QQEventArgs<InPacket, OutPacket> Next()
        {
            QQEventArgs<InPacket, OutPacket> e;
            // Fails with a message after 5 s rather than blocking forever when no event comes.
            Assert.True(received.TryTake(out e, 5000), "no packet event");
            return e;
        }

        [Fact]
        public void ReplyMatchesRequestOnlyByHeaderCommandAndSequence()
        {
            x0391OutPacket request = new x0391OutPacket(client) { ExternalId = 123456 };
            connect.Send(request);
            byte[] sent = ServerReceive();
            // Bytes 3–4 and 5–6 of the client's datagram are read at the same offsets Frame writes
            // them, so the reply can echo the request's command and sequence.
            ushort command = (ushort)((sent[3] << 8) | sent[4]);
            ushort sequence = (ushort)((sent[5] << 8) | sent[6]);
            Assert.Equal((ushort)QQCommand.Command0391, command);
            Assert.Equal(request.Sequence, sequence);
            byte[] body = new byte[] { 1, 2, 3, 4 };

            // Same sequence, other command; same command, other sequence: neither is the reply.
            ServerSend(Frame((ushort)QQCommand.Command00E2, sequence, body));
            // A frame that matches no pending request still raises the event, but with a null
            // outPacket.
            Assert.Null(Next().outPacket);
            // Cast back to ushort, so a sequence of 0xFFFF would wrap to 0.
            ServerSend(Frame(command, (ushort)(sequence + 1), body));
            Assert.Null(Next().outPacket);

            ServerSend(Frame(command, sequence, body));
            QQEventArgs<InPacket, OutPacket> reply = Next();
            // On a match the event carries the original request object, and the request's InPacket
            // points to the same reply.
            Assert.Same(request, reply.outPacket);
            Assert.Same(reply.inPacket, request.InPacket);
            Assert.IsType<x0391InPacket>(reply.inPacket);
        }

        [Fact]
        public void RepeatedPushIsAcknowledgedAgainButDeliveredOnce()
        {
            // The client sends first, so the server learns its address; the answer stops resends.
            connect.Send(new x0391OutPacket(client) { ExternalId = 1 });
            byte[] sent = ServerReceive();
            // Answering the request keeps it from being resent, so no resend of it can show up
            // among the acknowledgements below; Next drains that reply's event.
            ServerSend(Frame((ushort)QQCommand.Command0391, (ushort)((sent[5] << 8) | sent[6]), new byte[1]));
            Next();

            // 0x00CE push, NormalIM type 0x00A6, message type 0x0049 (nothing after it).
            byte[] push = new byte[] { 0, 0, 0x27, 0x12, 0x00, 0xA6, 0, 0, 0, 0, 0, 0, 0x27, 0x12, 0, 0, 0x27, 0x11 }
                .Concat(new byte[16]).Concat(new byte[] { 0x00, 0x49 }).ToArray();
            // Two copies carry sequence 100 and one carries 101, so the test can tell a repeat
            // from a new push.
            ServerSend(Frame(0x00CE, 100, push));
            ServerSend(Frame(0x00CE, 100, push));
            ServerSend(Frame(0x00CE, 101, push));

            // Every copy is acknowledged with the push's own command and sequence.
            List<ushort> acks = Enumerable.Range(0, 3).Select(i => ServerReceive())
                .Where(a => ((a[3] << 8) | a[4]) == 0x00CE).Select(a => (ushort)((a[5] << 8) | a[6])).OrderBy(q => q).ToList();
            Assert.Equal(new ushort[] { 100, 100, 101 }, acks);

            List<ushort> delivered = new List<ushort> { Next().inPacket.Sequence, Next().inPacket.Sequence };
            Assert.Equal(new ushort[] { 100, 101 }, delivered.OrderBy(q => q));
            QQEventArgs<InPacket, OutPacket> extra;
            // A further 500 ms wait finding nothing shows the second copy of sequence 100 raised
            // no event.
            Assert.False(received.TryTake(out extra, 500));
        }

        [Fact]
        public void ShortDatagramIsDroppedAndReceivingGoesOn()
        {
            connect.Send(new x0391OutPacket(client) { ExternalId = 1 });
            byte[] sent = ServerReceive();
            // Eight bytes is shorter than the header Frame writes; the connection must discard it
            // and still read the valid frame sent next.
            ServerSend(new byte[8]);
            ServerSend(Frame((ushort)QQCommand.Command0391, (ushort)((sent[5] << 8) | sent[6]), new byte[1]));
            Assert.IsType<x0391InPacket>(Next().inPacket);
        }

        /// <summary>Over TCP each frame (u16 length, counting itself | frame) is cut from the stream: two in one write, one in two.</summary>
        [Fact]
        public void TcpFramesAreCutByTheirLengthPrefix()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // IsUdp is false to match the stream socket this connection opens.
            QQUser user = new QQUser(QQ, "password") { IsUdp = false, SessionKey = Key };
            QQClient tcpClient = (QQClient)FormatterServices.GetUninitializedObject(typeof(QQClient));
            typeof(QQClient).GetProperty("User").SetValue(tcpClient, user);
            SocketConnection tcp = new SocketConnection(tcpClient, AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            tcp.ReceivePacketEvent += (s, e) => received.Add(e);
            Assert.True(tcp.Connect((IPEndPoint)listener.LocalEndpoint));
            using (TcpClient peer = listener.AcceptTcpClient())
            {
                Func<ushort, byte[]> framed = q =>
                {
                    byte[] f = Frame((ushort)QQCommand.Command00E2, q, new byte[] { 1, 2, 3, 4 });
                    // The two-byte big-endian prefix counts itself, so a frame of n bytes is
                    // prefixed with n + 2.
                    return new byte[] { (byte)((f.Length + 2) >> 8), (byte)(f.Length + 2) }.Concat(f).ToArray();
                };
                // Frames 1 and 2 go out in one write to test cutting two frames from one read;
                // frame 3 is split across two writes.
                byte[] two = framed(1).Concat(framed(2)).ToArray(), split = framed(3);
                NetworkStream stream = peer.GetStream();
                stream.Write(two, 0, two.Length);
                // The first 10 bytes hold the prefix and part of the header; the 200 ms pause
                // makes a separate read likely, so the connection must hold the partial frame
                // until the rest arrives.
                stream.Write(split, 0, 10);
                Thread.Sleep(200);
                stream.Write(split, 10, split.Length - 10);
                // Sequences are sorted before comparing because delivery order is not what is
                // being checked.
                Assert.Equal(new ushort[] { 1, 2, 3 }, new[] { Next(), Next(), Next() }.Select(e => e.inPacket.Sequence).OrderBy(q => q));
            }
            tcp.Close();
            listener.Stop();
        }
    }
}
