/*
 * Bit flags selecting export outputs; All is 7, the combination Images | PDF | Tabletop (1 + 2 +
 * 4).
 */
using System;

namespace CardCreator.Models
{
    [Flags]
    public enum ExportOptions
    {
        None = 0,
        Images = 1,
        PDF = 2,
        Tabletop = 4,
        All = 7,
    }
}
