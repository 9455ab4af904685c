// Stand-in for the QQ protocol server: what it keeps about groups and discussion groups beyond
// state.json's members and roles (notices, mutes, pending joins and invitations, card changes).
using System;
using System.Collections.Generic;

namespace QQServer
{
    public partial class State
    {
        /// <summary>Captcha sessions handed out for 0x00AE type 2, with the code their picture shows.</summary>
        public Dictionary<string, string> Captchas { get; set; } = new Dictionary<string, string>();
    }

    public partial class Group
    {
        public string Description { get; set; } = "";
        public string NoticeTitle { get; set; } = "";
        /// <summary>Who last changed the notice, and when.</summary>
        public uint NoticeBy { get; set; }
        public DateTime NoticeTime { get; set; } = DateTime.Now;
        /// <summary>0x00AE type 2 for this group asks for a captcha first.</summary>
        public bool Captcha { get; set; }
        /// <summary>Seconds of the whole-group mute (0xFFFFFFFF on, 0 off).</summary>
        public uint MuteAll { get; set; }
        /// <summary>Join requests waiting for an administrator (By 0) and invitations waiting for the invitee (By = inviter).</summary>
        public List<Pending> Pending { get; set; } = new List<Pending>();
        /// <summary>Card changes in order; the 0x0017 kind 0x002F push names one by its position from 1.</summary>
        public List<Member> CardLog { get; set; } = new List<Member>();
        public Dictionary<string, string> LevelNames { get; set; } = new Dictionary<string, string> { { "1", "潜水" }, { "2", "冒泡" } };
    }

    public class Pending
    {
        public uint QQ { get; set; }
        public uint By { get; set; }
        public string Message { get; set; } = "";
    }

    public partial class Member
    {
        /// <summary>Unix time the member's mute ends (0: not muted).</summary>
        public uint MutedUntil { get; set; }
        public int Level { get; set; } = 1;
    }

    public partial class Subject
    {
        public DateTime CreateTime { get; set; } = DateTime.Now;
        /// <summary>The request code (0x039B), made on first request.</summary>
        public string RequestCode { get; set; } = "";
    }
}
