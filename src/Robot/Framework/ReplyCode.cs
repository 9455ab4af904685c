/*
 * Reply byte codes reuse values across contexts: 0x00, 0x01 and 0x30 each have several names, so
 * ToString cannot tell them apart.
 */
namespace Robot.Framework
{
    internal enum ReplyCode : byte
    {
        OK = 0x00,
        ADD_FRIEND_ALREADY = 0x99,
        REQUEST_LOGIN_TOKEN_OK = 0x00,
        LOGIN_REDIRECT = 0x01,
        LOGIN_FAIL = 0x05,
        CHANGE_STATUS_OK = 0x30,
        ADD_FRIEND_AUTH_OK = 0x30,
        ADVANCED_SEARCH_END = 0x01,
        REQUEST_AGENT_REDIRECT = 0x01,
        REQUEST_AGENT_OK = 0x00,
        REQUEST_AGENT_TOO_LONG = 0x03
    }
}
