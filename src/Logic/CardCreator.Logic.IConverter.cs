/*
 * Generic contract for an object that produces a value of type T.
 */
namespace CardCreator.Logic
{
    public interface IConverter<T>
    {
        T Convert();
    }
}
