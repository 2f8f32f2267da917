namespace CardCreator.Utils
{
    /// <summary>
    /// Plain C# event without arguments. Listeners are added with AddListener or +=, and run in
    /// the order they were added. The name only labels the event.
    /// </summary>
    public class EventX
    {
        private readonly string name;

        private Callback listeners;

        public EventX() : this(string.Empty) { }

        public EventX(string name)
        {
            this.name = name;
        }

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
        private readonly string name;

        private Callback<T> listeners;

        public EventX() : this(string.Empty) { }

        public EventX(string name)
        {
            this.name = name;
        }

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
        private readonly string name;

        private Callback<T, U> listeners;

        public EventX() : this(string.Empty) { }

        public EventX(string name)
        {
            this.name = name;
        }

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
