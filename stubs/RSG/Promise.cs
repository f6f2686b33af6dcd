// Stand-in for RSG's C# promises library (RSG.Promise / RSG.IPromise): a non-generic promise
// with a resolver constructor and Then (plain or chaining another promise); a rejection passes
// down the chain.
// Written from the game's calls only.
using System;
using System.Collections.Generic;

namespace RSG
{
    public interface IPromise
    {
        /// <summary>Runs onResolved when this resolves; the returned promise settles after it.</summary>
        IPromise Then(Action onResolved);

        /// <summary>Runs onResolved when this resolves; the returned promise follows the promise it returns.</summary>
        IPromise Then(Func<IPromise> onResolved);
    }

    public class Promise : IPromise
    {
        private enum State
        {
            Pending,
            Resolved,
            Rejected
        }

        private State state = State.Pending;
        private Exception rejection;
        private List<Action> onResolvedHandlers = new List<Action>();
        private List<Action<Exception>> onRejectedHandlers = new List<Action<Exception>>();

        private Promise()
        {
        }

        /// <summary>
        /// Runs the resolver at once; it may call resolve or reject now or later (e.g. from a tween
        /// callback frames later). An exception thrown by the resolver rejects the promise.
        /// </summary>
        public Promise(Action<Action, Action<Exception>> resolver)
        {
            try
            {
                resolver(Resolve, Reject);
            }
            catch (Exception e)
            {
                Reject(e);
            }
        }

        /// <summary>Resolves a pending promise; later calls to resolve or reject are ignored.</summary>
        private void Resolve()
        {
            if (state != State.Pending)
            {
                return;
            }
            state = State.Resolved;
            List<Action> handlers = onResolvedHandlers;
            onResolvedHandlers = new List<Action>();
            onRejectedHandlers = new List<Action<Exception>>();
            foreach (Action handler in handlers)
            {
                handler();
            }
        }

        /// <summary>Rejects a pending promise; later calls to resolve or reject are ignored.</summary>
        private void Reject(Exception exception)
        {
            if (state != State.Pending)
            {
                return;
            }
            state = State.Rejected;
            rejection = exception ?? new Exception("Promise rejected");
            List<Action<Exception>> handlers = onRejectedHandlers;
            onResolvedHandlers = new List<Action>();
            onRejectedHandlers = new List<Action<Exception>>();
            foreach (Action<Exception> handler in handlers)
            {
                handler(rejection);
            }
        }

        public IPromise Then(Action onResolved)
        {
            Promise result = new Promise();
            Subscribe(
                () =>
                {
                    try
                    {
                        onResolved();
                    }
                    catch (Exception e)
                    {
                        result.Reject(e);
                        return;
                    }
                    result.Resolve();
                },
                result.Reject);
            return result;
        }

        public IPromise Then(Func<IPromise> onResolved)
        {
            Promise result = new Promise();
            Subscribe(
                () =>
                {
                    IPromise inner;
                    try
                    {
                        inner = onResolved();
                    }
                    catch (Exception e)
                    {
                        result.Reject(e);
                        return;
                    }
                    if (inner == null)
                    {
                        result.Reject(new InvalidOperationException("Then: the handler returned no promise"));
                    }
                    else
                    {
                        ((Promise)inner).Subscribe(result.Resolve, result.Reject);
                    }
                },
                result.Reject);
            return result;
        }

        /// <summary>Runs the matching handler now if settled, otherwise when it settles.</summary>
        private void Subscribe(Action onResolved, Action<Exception> onRejected)
        {
            switch (state)
            {
                case State.Resolved:
                    onResolved();
                    break;
                case State.Rejected:
                    onRejected(rejection);
                    break;
                default:
                    onResolvedHandlers.Add(onResolved);
                    onRejectedHandlers.Add(onRejected);
                    break;
            }
        }
    }
}
