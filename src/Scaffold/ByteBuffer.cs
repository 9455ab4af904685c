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
    public class ByteBuffer
    {
        public ByteBuffer() { }
        public ByteBuffer(byte[] data) { }
        public uint Length { get; set; }
        public uint Position { get; set; }
        public uint Remaining { get; }
        public bool HasRemaining { get; }
        public byte Get(uint index) { throw new System.NotImplementedException(); }
        public byte[] ToArray() { throw new System.NotImplementedException(); }
        public bool ReadBool() { throw new System.NotImplementedException(); }
        public byte ReadByte() { throw new System.NotImplementedException(); }
        public byte[] ReadBytes(uint count) { throw new System.NotImplementedException(); }
        public DateTime ReadDateTime() { throw new System.NotImplementedException(); }
        public string ReadGB2312String(uint length) { throw new System.NotImplementedException(); }
        public string ReadIP() { throw new System.NotImplementedException(); }
        public byte[] ReadRemaining() { throw new System.NotImplementedException(); }
        public byte[] ReadToken() { throw new System.NotImplementedException(); }
        public ushort ReadUInt16() { throw new System.NotImplementedException(); }
        public uint ReadUInt32() { throw new System.NotImplementedException(); }
        public string ReadUTF8String(uint length) { throw new System.NotImplementedException(); }
        public ByteBuffer Write(byte[] value) { throw new System.NotImplementedException(); }
        public ByteBuffer Write(byte value) { throw new System.NotImplementedException(); }
        public ByteBuffer Write(ushort value) { throw new System.NotImplementedException(); }
        public ByteBuffer Write(uint value) { throw new System.NotImplementedException(); }
        public ByteBuffer Write(bool value) { throw new System.NotImplementedException(); }
        public ByteBuffer Write(DateTime value) { throw new System.NotImplementedException(); }
        public ByteBuffer WriteToken(byte[] value) { throw new System.NotImplementedException(); }
        public ByteBuffer WriteUTF8String(string value) { throw new System.NotImplementedException(); }
        public ByteBuffer wb(byte value) { throw new System.NotImplementedException(); }
        public ByteBuffer wus(ushort value) { throw new System.NotImplementedException(); }
    }
}
