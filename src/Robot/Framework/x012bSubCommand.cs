namespace Robot.Framework
{
    #region x012b子命令集
    /// <summary>
    /// Single-byte options under command 0x012b. Values are not contiguous, so do not iterate a
    /// range.
    /// </summary>
    internal enum x012bSubCommand : byte
    {
        Option01 = 0x01,
        Option02 = 0x02,
        Option06 = 0x06
    }
    #endregion
}
