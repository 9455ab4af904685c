// Stand-in for the QQ protocol server: the files it keeps (images, voice, video, offline files).
using System.Collections.Generic;

namespace QQServer
{
    public partial class State
    {
        /// <summary>
        /// What the web side hands out, by download key: "group/{ExternalId}/{name}" group images,
        /// "image/{res id}" friend images, "grouptalk/{HEX md5}" group voice, "video/{token}/{filetype}"
        /// video (1004 preview, 1003 video), "offline/{Guid}" offline files and voice,
        /// "qqfile/{from}/{to}/{name}" 0x0129 files, "face/{QQ}" avatars.
        /// </summary>
        public Dictionary<string, byte[]> Files { get; set; } = new Dictionary<string, byte[]>();
        /// <summary>Uploads under way, by upload key (upper-case hex).</summary>
        public Dictionary<string, Upload> Uploads { get; set; } = new Dictionary<string, Upload>();
        /// <summary>Offline files announced with 0x012B, by Guid.</summary>
        public Dictionary<string, SentFile> OfflineFiles { get; set; } = new Dictionary<string, SentFile>();
    }

    public partial class Account
    {
        /// <summary>The offline-file key last handed out (0x012B sub 06).</summary>
        public byte[] FileKey { get; set; }
        /// <summary>The receiver that key was handed out for.</summary>
        public uint FileKeyTo { get; set; }
    }

    /// <summary>A file being uploaded: where it lands in Files once whole and its MD5 matches.</summary>
    public class Upload
    {
        public string Target { get; set; }
        public byte[] Md5 { get; set; }
        public byte[] Data { get; set; }
        public int Received { get; set; }
    }

    /// <summary>An offline file: sender, receiver, name; confirmed once whole (0x012B sub 02).</summary>
    public class SentFile
    {
        public uint From { get; set; }
        public uint To { get; set; }
        public string Name { get; set; }
        public bool Confirmed { get; set; }
    }
}
