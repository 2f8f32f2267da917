/*
 * Serializable image output formats, PNG and JPG.
 */
using System;

namespace CardCreator.Models
{
    [Serializable]
    public enum FormatType
    {
        Png = 0,
        Jpg = 1,
    }
}
