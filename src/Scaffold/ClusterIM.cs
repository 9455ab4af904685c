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

namespace Robot.Framework.Entities
{
    internal class ClusterIM
    {
        public ClusterIM(QQClient client) { }
        public uint ClusterId { get; set; }
        public uint Sender { get; set; }
        public FontStyle FontStyle { get; set; }
        public byte TotalFragments { get; set; }
        public byte FragmentSequence { get; set; }
        public byte[] MessageBytes { get; set; }
        public string Message { get; set; }
        public uint MessageId { get; set; }
        public uint Number { get; set; }
        public uint Time { get; set; }
        public DateTime SendTime { get; set; }
        public uint Sequence { get; set; }
        public RedBagEventArgs redbag { get; set; }
        public static List<byte[]> GetXMLFragments(string Message) { throw new System.NotImplementedException(); }
        public static List<byte[]> GetJSONFragments(string Message) { throw new System.NotImplementedException(); }
        public ClusterIM Concat(List<ClusterIM> ims) { throw new System.NotImplementedException(); }
        public void Read2b(ByteBuffer buf) { throw new System.NotImplementedException(); }
        public void Read52(ByteBuffer buf) { throw new System.NotImplementedException(); }
        public void Read53(ByteBuffer buf) { throw new System.NotImplementedException(); }
        [ProtoContract] internal class redbag17
        {
            [ProtoMember(2)] public string _2 { get; set; }
            [ProtoMember(3)] public string _3 { get; set; }
        }
        [ProtoContract] internal class pb19_face
        {
            [ProtoMember(1)] public pb53_face Face { get; set; }
        }
        [ProtoContract] internal class pb53_face
        {
            [ProtoMember(1)] public FaceInfo Info { get; set; }
        }
        [ProtoContract] internal class FaceInfo
        {
            [ProtoMember(1)] public int Id { get; set; }
            [ProtoMember(2)] public string Text { get; set; }
            [ProtoMember(3)] public string Alias { get; set; }
        }
        [ProtoContract] internal class RichMessage
        {
            [ProtoMember(1)] public RedBagMsg RedBag { get; set; }
            [ProtoMember(2)] public VideoMsg Video { get; set; }
            [ProtoMember(3)] public PicMsg Pic { get; set; }
            [ProtoMember(4)] public DataMsg Data { get; set; }
        }
        [ProtoContract] internal class RedBagMsg
        {
            [ProtoMember(1)] public RedBagBody _1 { get; set; }
        }
        [ProtoContract] internal class RedBagBody
        {
            [ProtoMember(1)] public uint QQ { get; set; }
            [ProtoMember(2)] public PayInfo _2 { get; set; }
            [ProtoMember(3)] public RedBagInfo3 _3 { get; set; }
            [ProtoMember(17)] public redbag17 _17 { get; set; }
            [ProtoMember(18)] public string _18 { get; set; }
        }
        [ProtoContract] internal class PayInfo
        {
            [ProtoMember(1)] public int Index { get; set; }
            [ProtoMember(2)] public string Url { get; set; }
            [ProtoMember(3)] public string Fee { get; set; }
            [ProtoMember(4)] public string Intro { get; set; }
        }
        [ProtoContract] internal class RedBagInfo3
        {
            [ProtoMember(14)] public string _14 { get; set; }
            [ProtoMember(15)] public string memo { get; set; }
        }
        [ProtoContract] internal class VideoMsg
        {
            [ProtoMember(1)] public string _1 { get; set; }
            [ProtoMember(2)] public byte[] video_md5 { get; set; }
        }
        [ProtoContract] internal class PicMsg
        {
            [ProtoMember(2)] public PicMsg2 _2 { get; set; }
        }
        [ProtoContract] internal class PicMsg2
        {
            [ProtoMember(2)] public PicMsg3 _2 { get; set; }
        }
        [ProtoContract] internal class PicMsg3
        {
            [ProtoMember(1)] public string guid { get; set; }
        }
        [ProtoContract] internal class DataMsg
        {
            [ProtoMember(1)] public byte[] _1 { get; set; }
        }
    }
}
