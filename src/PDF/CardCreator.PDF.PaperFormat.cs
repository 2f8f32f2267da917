/*
 * Paper sizes: Legal, ANSI A to E, and ISO A5 up to A0, numbered 0 to 11.
 */
namespace CardCreator.PDF
{
    public enum PaperFormat
    {
        Legal = 0,
        AnsiA = 1,
        AnsiB = 2,
        AnsiC = 3,
        AnsiD = 4,
        AnsiE = 5,
        IsoA5 = 6,
        IsoA4 = 7,
        IsoA3 = 8,
        IsoA2 = 9,
        IsoA1 = 10,
        IsoA0 = 11,
    }
}
