/*
 * Plain holder for one file transfer's owner number, server address, name, digest and two opaque
 * byte arrays.
 */
using Robot.Framework.Utils;
using System.Net;

namespace Robot.Framework.Entities
{
    class QQFileToken
    {
        public uint QQ { get; set; }
        public IPAddress ServerIP { get; set; }
        public string FileName { get; set; }
        public string FileMd5 { get; set; }
        public byte[] FileToken { get; set; }
        public byte[] UploadKey { get; set; }
    }
}
