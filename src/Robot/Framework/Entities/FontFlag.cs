/*
 * Combinable font style bits: BOLD | UNDERLINE is 5, and NONE means no style.
 */
using System;

namespace Robot.Framework.Entities
{
    [Flags]
    public enum FontFlag
    {
        NONE = 0,
        BOLD = 1,
        ITALIC = 2,
        UNDERLINE = 4
    }
}
