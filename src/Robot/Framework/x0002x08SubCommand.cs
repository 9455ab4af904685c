namespace Robot.Framework
{
    #region x0002子命令集
    /// <summary>
    /// These are single-byte option codes used under command 0x0002.
    /// </summary>
    internal enum x0002x08SubCommand : byte
    {
        Option01 = 0x01,
        Option02 = 0x02,
        Option03 = 0x03,
        Option0C = 0x0c,
        Option0D = 0x0d
    }
    #endregion
}
