// Stand-in for the RSG promise library (RSG.Promise): a synchronous promise without a value.
// A promise is pending, resolved or rejected. Callbacks run at once when it is already settled,
// else when it settles, in the order they were added. A rejection skips Then callbacks and flows
// to the next Catch; an exception thrown in a callback rejects the chained promise. A rejection
// that reaches Done is raised on Promise.UnhandledException and never thrown.
using System;
using System.Collections.Generic;

namespace RSG
{
    /// <summary>
    /// Callbacks run synchronously and in order, as in RSG's promises. This stub departs from the
    /// library in the exception thrown when a promise is settled twice and in how unhandled
    /// rejections are reported.
    /// </summary>
    public interface IPromise
    {
        IPromise Then(Action onResolved);

        IPromise Then(Func<IPromise> onResolved);

        IPromise<TConverted> Then<TConverted>(Func<IPromise<TConverted>> onResolved);

        /// <summary>Handles a rejection; the returned promise resolves once the handler has run.</summary>
        IPromise Catch(Action<Exception> onRejected);

        void Done(Action onResolved);

        void Done(Action onResolved, Action<Exception> onRejected);
    }

    public class Promise : IPromise
    {
        /// <summary>
        /// Raised with the exception of a rejection that reached Done unhandled, or that a Done
        /// callback threw. With no subscriber the exception is written to the error output.
        /// </summary>
        public static event Action<Exception> UnhandledException;

        private PromiseState state = PromiseState.Pending;
        private Exception rejection;
        private List<Action> resolveHandlers = new List<Action>();
        private List<Action<Exception>> rejectHandlers = new List<Action<Exception>>();

        public Promise()
        {
        }

        public static IPromise Resolved()
        {
            var promise = new Promise();
            promise.Resolve();
            return promise;
        }

        /// <summary>A promise that resolves once all the given ones have resolved, or rejects with the first rejection.</summary>
        public static IPromise All(IEnumerable<IPromise> promises)
        {
            var result = new Promise();
            var list = new List<IPromise>(promises);
            int remaining = list.Count;
            if (remaining == 0)
            {
                result.Resolve();
                return result;
            }

            foreach (IPromise promise in list)
            {
                promise.Then(() =>
                {
                    remaining--;
                    if (remaining == 0 && result.state == PromiseState.Pending)
                    {
                        result.Resolve();
                    }
                })
                .Catch(exception =>
                {
                    if (result.state == PromiseState.Pending)
                    {
                        result.Reject(exception);
                    }
                });
            }
            return result;
        }

        public static IPromise All(params IPromise[] promises)
        {
            return All((IEnumerable<IPromise>)promises);
        }

        public void Resolve()
        {
            if (state != PromiseState.Pending)
            {
                // RSG does not throw InvalidOperationException for a promise that is settled
                // twice, so code that catches the library's exception here will not catch this
                // one.
                throw new InvalidOperationException("Attempt to resolve a promise that is already " + state.ToString().ToLowerInvariant() + ".");
            }
            state = PromiseState.Resolved;
            List<Action> handlers = resolveHandlers;
            resolveHandlers = null;
            rejectHandlers = null;
            foreach (Action handler in handlers)
            {
                handler();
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

        public IPromise Then(Action onResolved)
        {
            var result = new Promise();
            Subscribe(() =>
            {
                try
                {
                    onResolved();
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

        public IPromise Then(Func<IPromise> onResolved)
        {
            var result = new Promise();
            Subscribe(() =>
            {
                IPromise next;
                try
                {
                    next = onResolved();
                }
                catch (Exception exception)
                {
                    result.Reject(exception);
                    return;
                }
                Forward(next, result);
            }, result.Reject);
            return result;
        }

        public IPromise<TConverted> Then<TConverted>(Func<IPromise<TConverted>> onResolved)
        {
            var result = new Promise<TConverted>();
            Subscribe(() =>
            {
                IPromise<TConverted> next;
                try
                {
                    next = onResolved();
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

        public IPromise Catch(Action<Exception> onRejected)
        {
            var result = new Promise();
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
                result.Resolve();
            });
            return result;
        }

        public void Done(Action onResolved)
        {
            Done(onResolved, ReportUnhandled);
        }

        public void Done(Action onResolved, Action<Exception> onRejected)
        {
            Subscribe(() =>
            {
                try
                {
                    onResolved();
                }
                catch (Exception exception)
                {
                    ReportUnhandled(exception);
                }
            }, rejected =>
            {
                try
                {
                    onRejected(rejected);
                }
                catch (Exception exception)
                {
                    ReportUnhandled(exception);
                }
            });
        }

        /// <summary>Settles <paramref name="target"/> as <paramref name="source"/> settles.</summary>
        internal static void Forward(IPromise source, Promise target)
        {
            if (source == null)
            {
                target.Reject(new InvalidOperationException("A Then callback returned no promise."));
                return;
            }
            source.Then(target.Resolve).Catch(target.Reject);
        }

        internal static void ReportUnhandled(Exception exception)
        {
            // RSG's UnhandledException is an EventHandler<ExceptionEventArgs> that also receives a
            // sender; handlers here take the bare exception.
            Action<Exception> handler = UnhandledException;
            if (handler != null)
            {
                handler(exception);
            }
            else
            {
                // When nothing is subscribed, RSG drops the exception silently, whereas this stub
                // prints it.
                Console.Error.WriteLine("Unhandled promise rejection: " + exception);
            }
        }

        private void Subscribe(Action onResolved, Action<Exception> onRejected)
        {
            switch (state)
            {
                case PromiseState.Pending:
                    resolveHandlers.Add(onResolved);
                    rejectHandlers.Add(onRejected);
                    break;
                case PromiseState.Resolved:
                    onResolved();
                    break;
                default:
                    onRejected(rejection);
                    break;
            }
        }
    }

    internal enum PromiseState
    {
        Pending,
        Resolved,
        Rejected
    }
}
