/*
 * Turns a code string into its resolved replacement string.
 */
namespace CardCreator.UI
{
    public interface ICodeReplacementResolver
    {
        string Resolve(string code);
    }
}
