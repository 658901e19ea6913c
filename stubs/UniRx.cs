// Stand-in for the UniRx plug-in (UniRx): timers and value watchers run on the frame loop by a MainThreadDispatcher object.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UniRx {

	// Made on first use on an object named "MainThreadDispatcher", kept across loads; destroying it drops its work.
	public class MainThreadDispatcher : MonoBehaviour {
		static MainThreadDispatcher current;
		readonly List<Work> timers = new List<Work>();
		readonly List<Work> watchers = new List<Work>();

		internal class Work : IDisposable {
			public double due;
			public Action run;
			public bool disposed;
			public void Dispose() { disposed = true; }
		}

		static MainThreadDispatcher Current {
			get {
				if (current == null) {
					GameObject g = new GameObject("MainThreadDispatcher");
					DontDestroyOnLoad(g);
					current = g.AddComponent<MainThreadDispatcher>();
				}
				return current;
			}
		}

		internal static Work AddTimer(double seconds, Action run) {
			Work w = new Work { due = Engine.now + seconds, run = run };
			Current.timers.Add(w);
			return w;
		}

		internal static Work AddWatcher(Action poll) {
			Work w = new Work { run = poll };
			Current.watchers.Add(w);
			return w;
		}

		// Work added while this runs waits for the next frame.
		void Update() {
			List<Work> due = timers.Where(w => w.due <= Engine.now + 0.0001).OrderBy(w => w.due).ToList();
			List<Work> polls = watchers.ToList();
			timers.RemoveAll(due.Contains);
			foreach (Work w in due) if (!w.disposed) Engine.Guard(w.run);
			foreach (Work w in polls) if (!w.disposed) Engine.Guard(w.run);
			watchers.RemoveAll(w => w.disposed);
		}
	}

	public static class Observable {
		public static IObservable<long> Timer(TimeSpan dueTime) { return new Source<long>(o => MainThreadDispatcher.AddTimer(dueTime.TotalSeconds, () => o.OnNext(0))); }
	}

	class Source<T> : IObservable<T> {
		readonly Func<IObserver<T>, IDisposable> subscribe;
		public Source(Func<IObserver<T>, IDisposable> subscribe) { this.subscribe = subscribe; }
		public IDisposable Subscribe(IObserver<T> observer) { return subscribe(observer); }
	}

	class Observer<T> : IObserver<T> {
		readonly Action<T> onNext;
		public Observer(Action<T> onNext) { this.onNext = onNext; }
		public void OnNext(T value) { onNext(value); }
		public void OnError(Exception error) { throw error; }
		public void OnCompleted() { }
	}

	public static class ObservableExtensions {
		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) { return source.Subscribe(new Observer<T>(onNext)); }

		// Emits the current value at once, then each frame's value that differs from the last one.
		public static IObservable<TProperty> ObserveEveryValueChanged<TSource, TProperty>(this TSource source, Func<TSource, TProperty> selector) where TSource : class {
			return new Source<TProperty>(o => {
				TProperty last = selector(source);
				o.OnNext(last);
				return MainThreadDispatcher.AddWatcher(() => {
					TProperty value = selector(source);
					if (EqualityComparer<TProperty>.Default.Equals(value, last)) return;
					last = value;
					o.OnNext(value);
				});
			});
		}
	}

	public static class DisposableExtensions {
		public static T AddTo<T>(this T disposable, Component component) where T : IDisposable { return disposable.AddTo(component.gameObject); }

		// Disposed when that object is destroyed.
		public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable {
			gameObject.disposables.Add(disposable);
			return disposable;
		}
	}
}
