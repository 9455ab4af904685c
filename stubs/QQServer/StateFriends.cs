// Stand-in for the QQ protocol server: what it keeps for the friend and profile jobs.
using System.Collections.Generic;

namespace QQServer
{
    public partial class Account
    {
        /// <summary>Who may add this account (0x0004 AddMe): 0 anyone, 1 on approval, 2 nobody, 3 whoever answers right, 4 answers then approval.</summary>
        public byte AddMe { get; set; } = 1;
        /// <summary>The add-me questions (0x00B7); for AddMe 3: the question, then its answer.</summary>
        public List<string> Questions { get; set; } = new List<string>();
        /// <summary>Accounts whose add-friend request waits for this account's answer.</summary>
        public List<uint> Requests { get; set; } = new List<uint>();
        /// <summary>Profile fields set by 0x0004, by field code in hex (e.g. "4E33" Intro); the nickname is Nick.</summary>
        public Dictionary<string, string> Profile { get; set; } = new Dictionary<string, string>();
        /// <summary>Likes received (0x03E3).</summary>
        public uint Likes { get; set; }
        /// <summary>Avatar upload signs handed out (0x006D).</summary>
        public uint UploadSigns { get; set; }
    }
}
