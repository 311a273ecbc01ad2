// Stand-in for UniRx: a thin layer over System.Reactive. Its operators come from System.Reactive.Linq
// (see the project file); the time-based ones run on the stand-in frame loop, never on another thread.
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static class Observable
    {
        public static IObservable<int> Range(int start, int count) => Rx.Range(start, count);
        public static IObservable<T> Return<T>(T value) => Rx.Return(value);
        public static IObservable<TResult> Zip<T1, T2, TResult>(IObservable<T1> first, IObservable<T2> second, Func<T1, T2, TResult> selector) =>
            Rx.Zip(first, second, selector);

        public static IObservable<long> Interval(TimeSpan period) => EveryFrame(period.TotalSeconds);
        public static IObservable<long> EveryEndOfFrame() => EveryFrame(0);

        /// <summary>Counts frames' time and emits once each period (0: every frame), at the frame's end.</summary>
        static IObservable<long> EveryFrame(double period) => Rx.Create<long>(observer =>
        {
            bool alive = true;
            double elapsed = 0;
            long count = 0;
            Engine.OnFrame(() =>
            {
                elapsed += Time.deltaTime;
                while (alive && elapsed >= period - 1e-6)
                {
                    elapsed = period > 0 ? elapsed - period : 0;
                    observer.OnNext(count++);
                    if (period <= 0) break;
                }
                return alive;
            });
            return Disposable.Create(() => alive = false);
        });

        /// <summary>Emits each time the handler that add hands on is called, until disposed.</summary>
        internal static IObservable<Unit> FromAction(Action<Action> add, Action<Action> remove) => Rx.Create<Unit>(observer =>
        {
            Action handler = () => observer.OnNext(Unit.Default);
            add(handler);
            return Disposable.Create(() => remove(handler));
        });
    }

    public static class ObservableExtensions
    {
        public static IObservable<T> DoOnSubscribe<T>(this IObservable<T> source, Action onSubscribe) =>
            Rx.Defer(() => { onSubscribe(); return source; });

        public static T AddTo<T>(this T disposable, CompositeDisposable container) where T : IDisposable
        {
            container.Add(disposable);
            return disposable;
        }

        /// <summary>Disposed when the component's GameObject is destroyed.</summary>
        public static T AddTo<T>(this T disposable, Component component) where T : IDisposable
        {
            component.gameObject.disposables.Add(disposable);
            return disposable;
        }

        public static IObservable<Unit> OnClickAsObservable(this Button button) =>
            Observable.FromAction(button.onClick.AddListener, button.onClick.RemoveListener);
    }

    [Serializable]
    public class ReactiveProperty<T> : IObservable<T>
    {
        T value;
        readonly Subject<T> changed = new Subject<T>();

        public ReactiveProperty() { }
        public ReactiveProperty(T initialValue) => value = initialValue;

        /// <summary>Setting a different value emits it.</summary>
        public T Value
        {
            get => value;
            set
            {
                if (Equals(this.value, value)) return;
                this.value = value;
                changed.OnNext(value);
            }
        }

        /// <summary>Emits the current value on subscribe, then each change.</summary>
        public IDisposable Subscribe(IObserver<T> observer)
        {
            observer.OnNext(value);
            return changed.Subscribe(observer);
        }
    }

    [Serializable]
    public class BoolReactiveProperty : ReactiveProperty<bool>
    {
        public BoolReactiveProperty() { }
        public BoolReactiveProperty(bool initialValue) : base(initialValue) { }
    }
}

namespace UniRx.Triggers
{
    public static class ObservableTriggerExtensions
    {
        /// <summary>Emits on each later activation of the component's GameObject.</summary>
        public static IObservable<Unit> OnEnableAsObservable(this Component component) =>
            Observable.FromAction(h => component.gameObject.Enabled += h, h => component.gameObject.Enabled -= h);

        public static IObservable<Unit> OnDisableAsObservable(this Component component) =>
            Observable.FromAction(h => component.gameObject.Disabled += h, h => component.gameObject.Disabled -= h);

        /// <summary>
        /// Each event carries a new, empty PointerEventData here, unlike UniRx, which passes the
        /// event system's data for the press, with its position and button.
        /// </summary>
        public static IObservable<PointerEventData> OnPointerDownAsObservable(this Component component) =>
            Observable.FromAction(h => component.gameObject.PointerDown += h, h => component.gameObject.PointerDown -= h).Select(_ => new PointerEventData());

        public static IObservable<PointerEventData> OnPointerUpAsObservable(this Component component) =>
            Observable.FromAction(h => component.gameObject.PointerUp += h, h => component.gameObject.PointerUp -= h).Select(_ => new PointerEventData());
    }
}
