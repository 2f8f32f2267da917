using System;

namespace CardCreator.Exceptions {
    /// <summary>
    /// A separate type lets callers catch a failed lookup on its own.
    /// </summary>
    public class ElementNotFoundException : Exception {
        public ElementNotFoundException(string message) : base(message) { }
    }
}
