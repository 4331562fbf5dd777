// Stand-in for UniRx: observables on the engine's frames and time, the operators the game calls, and UI and destroy triggers.
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UniRx
{
    public struct Unit
    {
        public static readonly Unit Default = new Unit();
    }

    public static class Observable
    {
        /// <summary>Unit on the next frame, then completes.</summary>
        public static IObservable<Unit> NextFrame()
        {
            return Create<Unit>(observer => Tick(() => Finish(observer, Unit.Default)));
        }

        /// <summary>0 once the delay has passed in engine time, then completes.</summary>
        public static IObservable<long> Timer(TimeSpan dueTime)
        {
            return Create<long>(observer =>
            {
                var at = Time.time + (float)dueTime.TotalSeconds - 1e-4f;
                return Tick(() => Time.time >= at && Finish(observer, 0L));
            });
        }

        /// <summary>One Unit once every source has completed; at once when there are none.</summary>
        public static IObservable<Unit> WhenAll(IEnumerable<IObservable<Unit>> sources)
        {
            return Create<Unit>(observer =>
            {
                var list = sources.ToList();
                var left = list.Count;
                if (left == 0)
                {
                    Finish(observer, Unit.Default);
                }
                var subscriptions = list.Select(source => source.Subscribe(new Observer<Unit>(_ => { }, observer.OnError, () =>
                {
                    if (--left == 0)
                    {
                        Finish(observer, Unit.Default);
                    }
                }))).ToList();
                return new Disposable(() => subscriptions.ForEach(s => s.Dispose()));
            });
        }

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
        {
            return source.Subscribe(new Observer<T>(onNext, e => { throw e; }, () => { }));
        }

        public static IObservable<TResult> Select<T, TResult>(this IObservable<T> source, Func<T, TResult> selector)
        {
            return Create<TResult>(observer => source.Subscribe(new Observer<T>(x => observer.OnNext(selector(x)), observer.OnError, observer.OnCompleted)));
        }

        /// <summary>An error of that type goes to the action and ends the sequence quietly.</summary>
        public static IObservable<T> CatchIgnore<T, TException>(this IObservable<T> source, Action<TException> errorAction) where TException : Exception
        {
            return Create<T>(observer => source.Subscribe(new Observer<T>(observer.OnNext, e =>
            {
                if (e is TException exception)
                {
                    errorAction(exception);
                    observer.OnCompleted();
                }
                else
                {
                    observer.OnError(e);
                }
            }, observer.OnCompleted)));
        }

        /// <summary>Disposed when the component's object is destroyed.</summary>
        public static T AddTo<T>(this T disposable, Component component) where T : IDisposable
        {
            component.OnDestroyAsObservable().Subscribe(_ => disposable.Dispose());
            return disposable;
        }

        public static IObservable<Unit> OnClickAsObservable(this Button button)
        {
            return Create<Unit>(observer =>
            {
                UnityAction call = () => observer.OnNext(Unit.Default);
                button.onClick.AddListener(call);
                return new Disposable(() => button.onClick.RemoveListener(call));
            });
        }

        internal static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe)
        {
            return new AnonymousObservable<T>(subscribe);
        }

        internal static bool Finish<T>(IObserver<T> observer, T value)
        {
            observer.OnNext(value);
            observer.OnCompleted();
            return true;
        }

        /// <summary>Runs the step every frame until it says it is done or the subscription is disposed.</summary>
        internal static IDisposable Tick(Func<bool> step)
        {
            var disposed = false;
            Host.tickers.Add(() => disposed || step());
            return new Disposable(() => disposed = true);
        }

        private sealed class AnonymousObservable<T> : IObservable<T>
        {
            private readonly Func<IObserver<T>, IDisposable> subscribe;

            internal AnonymousObservable(Func<IObserver<T>, IDisposable> subscribe)
            {
                this.subscribe = subscribe;
            }

            public IDisposable Subscribe(IObserver<T> observer)
            {
                return subscribe(observer);
            }
        }
    }

    internal sealed class Observer<T> : IObserver<T>
    {
        private readonly Action<T> onNext;
        private readonly Action<Exception> onError;
        private readonly Action onCompleted;
        private bool stopped;

        internal Observer(Action<T> onNext, Action<Exception> onError, Action onCompleted)
        {
            this.onNext = onNext;
            this.onError = onError;
            this.onCompleted = onCompleted;
        }

        public void OnNext(T value)
        {
            if (!stopped)
            {
                onNext(value);
            }
        }

        public void OnError(Exception error)
        {
            if (!stopped)
            {
                stopped = true;
                onError(error);
            }
        }

        public void OnCompleted()
        {
            if (!stopped)
            {
                stopped = true;
                onCompleted();
            }
        }
    }

    internal sealed class Disposable : IDisposable
    {
        private Action dispose;

        internal Disposable(Action dispose)
        {
            this.dispose = dispose;
        }

        public void Dispose()
        {
            dispose?.Invoke();
            dispose = null;
        }
    }

    /// <summary>Keeps the last value and hands it, with completion, to every subscriber, also to a late one.</summary>
    public sealed class AsyncSubject<T> : IObservable<T>, IObserver<T>
    {
        private readonly List<IObserver<T>> observers = new List<IObserver<T>>();
        private T value;
        private bool hasValue;
        private bool completed;

        /// <summary>
        /// Taken even after completion, unlike UniRx, which ignores values once the subject has
        /// stopped.
        /// </summary>
        public void OnNext(T next)
        {
            value = next;
            hasValue = true;
        }

        /// <summary>
        /// The error is not kept, so later subscribers get nothing, unlike UniRx, which gives them
        /// the stored error.
        /// </summary>
        public void OnError(Exception error)
        {
            observers.ToList().ForEach(o => o.OnError(error));
        }

        public void OnCompleted()
        {
            completed = true;
            var waiting = observers.ToList();
            observers.Clear();
            waiting.ForEach(Emit);
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (completed)
            {
                Emit(observer);
                return new Disposable(null);
            }
            observers.Add(observer);
            return new Disposable(() => observers.Remove(observer));
        }

        private void Emit(IObserver<T> observer)
        {
            if (hasValue)
            {
                observer.OnNext(value);
            }
            observer.OnCompleted();
        }
    }

    /// <summary>
    /// Empty here, unlike UniRx, where it holds a string value and notifies on change.
    /// </summary>
    public class StringReactiveProperty
    {
    }

    public class WWWErrorException : Exception
    {
        internal WWWErrorException(WWW www) : base(www.error)
        {
        }
    }

    public static class ObservableWWW
    {
        /// <summary>The loaded WWW, or WWWErrorException with the error as its message.</summary>
        public static IObservable<WWW> GetWWW(string url)
        {
            return Observable.Create<WWW>(observer =>
            {
                var www = new WWW(url);
                return Observable.Tick(() =>
                {
                    www.operation.Wait();
                    if (!www.isDone)
                    {
                        return false;
                    }
                    if (www.error != null)
                    {
                        observer.OnError(new WWWErrorException(www));
                        return true;
                    }
                    return Observable.Finish(observer, www);
                });
            });
        }
    }
}

namespace UniRx.Triggers
{
    public static class ObservableTriggerExtensions
    {
        /// <summary>Unit when the component's object is destroyed (at once when it already is), then completes.</summary>
        public static IObservable<Unit> OnDestroyAsObservable(this Component component)
        {
            return Observable.Create<Unit>(observer =>
            {
                if (component == null)
                {
                    Observable.Finish(observer, Unit.Default);
                    return new Disposable(null);
                }
                var gameObject = component.gameObject;
                Action destroyed = () => Observable.Finish(observer, Unit.Default);
                gameObject.onDestroy += destroyed;
                return new Disposable(() => gameObject.onDestroy -= destroyed);
            });
        }
    }
}
