using System;

namespace CardCreator.Exceptions {
    /// <summary>
    /// A separate type lets callers catch a user cancel on its own.
    /// </summary>
    public class UserCancelledException : Exception {
        public UserCancelledException(string message) : base(message) { }
    }
}
