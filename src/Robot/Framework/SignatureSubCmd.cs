/*
 * One-byte sub-command codes; Value85 is named only by its value 0x85.
 */
namespace Robot.Framework
{
    internal enum SignatureSubCmd : byte
    {
        MODIFY = 0x8B,
        DELETE = 0x82,
        Value85 = 0x85,
        GET = 0x8C
    }
}
