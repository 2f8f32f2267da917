namespace CardCreator.Utils
{
    /// <summary>
    /// Plain C# event without arguments. Listeners are added with AddListener or +=, and run in
    /// the order they were added. A name given to the constructor only labels the event where it
    /// is declared; it is not kept.
    /// </summary>
    public class EventX
    {
        private Callback listeners;

        public EventX() { }

        public EventX(string name) { }

        public void AddListener(Callback listener)
        {
            listeners += listener;
        }

        public void RemoveListener(Callback listener)
        {
            listeners -= listener;
        }

        public void Invoke()
        {
            listeners?.Invoke();
        }

        public static EventX operator +(EventX e, Callback listener)
        {
            e.AddListener(listener);
            return e;
        }

        public static EventX operator -(EventX e, Callback listener)
        {
            e.RemoveListener(listener);
            return e;
        }
    }

    /// <summary>
    /// Plain C# event with one argument.
    /// </summary>
    public class EventX<T>
    {
        private Callback<T> listeners;

        public EventX() { }

        public EventX(string name) { }

        public void AddListener(Callback<T> listener)
        {
            listeners += listener;
        }

        public void RemoveListener(Callback<T> listener)
        {
            listeners -= listener;
        }

        public void Invoke(T param1)
        {
            listeners?.Invoke(param1);
        }

        public static EventX<T> operator +(EventX<T> e, Callback<T> listener)
        {
            e.AddListener(listener);
            return e;
        }

        public static EventX<T> operator -(EventX<T> e, Callback<T> listener)
        {
            e.RemoveListener(listener);
            return e;
        }
    }

    /// <summary>
    /// Plain C# event with two arguments.
    /// </summary>
    public class EventX<T, U>
    {
        private Callback<T, U> listeners;

        public EventX() { }

        public EventX(string name) { }

        public void AddListener(Callback<T, U> listener)
        {
            listeners += listener;
        }

        public void Invoke(T param1, U param2)
        {
            listeners?.Invoke(param1, param2);
        }
    }
}
