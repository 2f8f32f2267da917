/*
 * Callback delegates with zero to three typed parameters; IconPicker wraps its recent-icon handler
 * in one.
 */
namespace CardCreator.Utils
{
    public delegate void Callback();

    public delegate void Callback<T>(T param1);

    public delegate void Callback<T, U>(T param1, U param2);

    public delegate void Callback<T, U, V>(T param1, U param2, V param3);
}
