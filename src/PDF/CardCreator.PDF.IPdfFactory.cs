/*
 * Factory that creates a PDF document from a title and an author.
 */
namespace CardCreator.PDF
{
    public interface IPdfFactory
    {
        IPdfDocument Create(string title, string author);
    }
}
