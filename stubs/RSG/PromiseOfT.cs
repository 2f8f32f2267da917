// Stand-in for the RSG promise library (RSG.Promise<T>): a synchronous promise of a value.
// It settles and chains as the plain Promise does; Resolve gives the value to the Then and Done
// callbacks. Catch handles a rejection and then resolves its promise with default(T).
using System;
using System.Collections.Generic;

namespace RSG
{
    /// <summary>
    /// This class shares PromiseState and ReportUnhandled with the plain Promise, so it departs
    /// from RSG in the same ways: it throws InvalidOperationException when settled twice, and it
    /// prints unhandled rejections when nothing subscribes to Promise.UnhandledException.
    /// </summary>
    public interface IPromise<T>
    {
        IPromise Then(Action<T> onResolved);

        IPromise Then(Func<T, IPromise> onResolved);

        IPromise<TConverted> Then<TConverted>(Func<T, IPromise<TConverted>> onResolved);

        /// <summary>Handles a rejection; the returned promise resolves with default(T) once the handler has run.</summary>
        IPromise<T> Catch(Action<Exception> onRejected);

        void Done(Action<T> onResolved);

        void Done(Action<T> onResolved, Action<Exception> onRejected);
    }

    public class Promise<T> : IPromise<T>
    {
        private PromiseState state = PromiseState.Pending;
        private T value;
        private Exception rejection;
        private List<Action<T>> resolveHandlers = new List<Action<T>>();
        private List<Action<Exception>> rejectHandlers = new List<Action<Exception>>();

        public Promise()
        {
        }

        public void Resolve(T value)
        {
            if (state != PromiseState.Pending)
            {
                throw new InvalidOperationException("Attempt to resolve a promise that is already " + state.ToString().ToLowerInvariant() + ".");
            }
            state = PromiseState.Resolved;
            this.value = value;
            List<Action<T>> handlers = resolveHandlers;
            resolveHandlers = null;
            rejectHandlers = null;
            foreach (Action<T> handler in handlers)
            {
                handler(value);
            }
        }

        public void Reject(Exception exception)
        {
            if (state != PromiseState.Pending)
            {
                throw new InvalidOperationException("Attempt to reject a promise that is already " + state.ToString().ToLowerInvariant() + ".", exception);
            }
            state = PromiseState.Rejected;
            rejection = exception ?? new ArgumentNullException(nameof(exception), "Promise rejected without an exception.");
            List<Action<Exception>> handlers = rejectHandlers;
            resolveHandlers = null;
            rejectHandlers = null;
            foreach (Action<Exception> handler in handlers)
            {
                handler(rejection);
            }
        }

        public IPromise Then(Action<T> onResolved)
        {
            var result = new Promise();
            Subscribe(resolved =>
            {
                try
                {
                    onResolved(resolved);
                }
                catch (Exception exception)
                {
                    result.Reject(exception);
                    return;
                }
                result.Resolve();
            }, result.Reject);
            return result;
        }

        public IPromise Then(Func<T, IPromise> onResolved)
        {
            var result = new Promise();
            Subscribe(resolved =>
            {
                IPromise next;
                try
                {
                    next = onResolved(resolved);
                }
                catch (Exception exception)
                {
                    result.Reject(exception);
                    return;
                }
                Promise.Forward(next, result);
            }, result.Reject);
            return result;
        }

        public IPromise<TConverted> Then<TConverted>(Func<T, IPromise<TConverted>> onResolved)
        {
            var result = new Promise<TConverted>();
            Subscribe(resolved =>
            {
                IPromise<TConverted> next;
                try
                {
                    next = onResolved(resolved);
                }
                catch (Exception exception)
                {
                    result.Reject(exception);
                    return;
                }
                Promise<TConverted>.Forward(next, result);
            }, result.Reject);
            return result;
        }

        public IPromise<T> Catch(Action<Exception> onRejected)
        {
            var result = new Promise<T>();
            Subscribe(result.Resolve, rejected =>
            {
                try
                {
                    onRejected(rejected);
                }
                catch (Exception exception)
                {
                    result.Reject(exception);
                    return;
                }
                result.Resolve(default(T));
            });
            return result;
        }

        public void Done(Action<T> onResolved)
        {
            Done(onResolved, Promise.ReportUnhandled);
        }

        public void Done(Action<T> onResolved, Action<Exception> onRejected)
        {
            Subscribe(resolved =>
            {
                try
                {
                    onResolved(resolved);
                }
                catch (Exception exception)
                {
                    Promise.ReportUnhandled(exception);
                }
            }, rejected =>
            {
                try
                {
                    onRejected(rejected);
                }
                catch (Exception exception)
                {
                    Promise.ReportUnhandled(exception);
                }
            });
        }

        /// <summary>Settles <paramref name="target"/> as <paramref name="source"/> settles.</summary>
        internal static void Forward(IPromise<T> source, Promise<T> target)
        {
            if (source == null)
            {
                target.Reject(new InvalidOperationException("A Then callback returned no promise."));
                return;
            }
            source.Then(target.Resolve).Catch(target.Reject);
        }

        private void Subscribe(Action<T> onResolved, Action<Exception> onRejected)
        {
            switch (state)
            {
                case PromiseState.Pending:
                    resolveHandlers.Add(onResolved);
                    rejectHandlers.Add(onRejected);
                    break;
                case PromiseState.Resolved:
                    onResolved(value);
                    break;
                default:
                    onRejected(rejection);
                    break;
            }
        }
    }
}
