/*
 * Editable author and title settings of a PDF document.
 */
namespace CardCreator.PDF
{
    public interface IPdfOptions
    {
        string Author { get; set; }

        string Title { get; set; }
    }
}
