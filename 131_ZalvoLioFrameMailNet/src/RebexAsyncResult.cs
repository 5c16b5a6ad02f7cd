/*
 * Runs one method through reflection on its own thread and exposes it as an IAsyncResult; the
 * constructor creates that thread without starting it. Start records the result or the unwrapped
 * exception, marks completion, signals the event and calls the callback, and Finish waits for that
 * signal once and hands back the outcome.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Globalization;

namespace ZalvoLio.Frame.Mail.Net {
	internal class RebexAsyncResult : IAsyncResult {
		private readonly AsyncCallback _callback;
		private int _closed;
		private int _completed;
		private Exception _error;
		private readonly ManualResetEvent _resetEvent = new ManualResetEvent(false);
		private readonly MethodInfo _method;
		private object _result;
		private readonly object _state, _target;
		private readonly object[] _params;
		private readonly Thread _thread;

		public RebexAsyncResult(object target, MethodInfo method, AsyncCallback callback, object state,
			params object[] parameters) {
			_target = target;
			_method = method;
			_callback = callback;
			_state = state;
			_params = parameters;

			// Only the parameter count is checked; argument types are left to Invoke.
			if (_method.GetParameters().Length != _params.Length)
				throw new NotSupportedException(
					String.Format(System.Globalization.CultureInfo.InvariantCulture,
						"Unable to asynchronously call non-existant method {0}.", _method.Name));

			_thread = new Thread(Start);
		}

		public object Finish(object obj, MethodInfo method) {
			if (_method.Name != method.Name || _method.ReturnType != method.ReturnType || _target != obj)
				throw new ArgumentException(
					String.Format(CultureInfo.InvariantCulture,
						"The IAsyncResult object supplied to {0} was not returned from the corresponding {0} method on this class.",
						method.Name));
			// The atomic exchange lets exactly one Finish call through, even from concurrent
			// threads.
			if (Interlocked.Exchange(ref _closed, 1) != 0)
				throw new InvalidOperationException(
					String.Format(CultureInfo.InvariantCulture,
						"End{0} can only be called once for each asynchronous operation.", method.Name));

			_resetEvent.WaitOne();
			// The event is closed after the wait, so AsyncWaitHandle is unusable afterwards.
			_resetEvent.Close();

			// A failure is returned as the Exception object rather than thrown, so callers must
			// check the type.
			if (_error != null)
				return _error;

			return _result;
		}

		private void Start() {
			try {
				_result = _method.Invoke(_target, _params);
			} catch (Exception e) {
				// Invoke wraps the method's own exception; the inner one is kept.
				if (e is TargetInvocationException && e.InnerException != null) {
					_error = e.InnerException;
				} else {
					_error = e;
				}
			} finally {
				// operation is completed (success/failure)
				Interlocked.Exchange(ref _completed, 1);
				// wake any thread calling Finish()
				_resetEvent.Set();
				// and call the async callback
				if (_callback != null)
					_callback(this);
			}
		}

		public object AsyncState {
			get { return _state; }
		}

		public WaitHandle AsyncWaitHandle {
			get { return _resetEvent; }
		}

		public bool CompletedSynchronously {
			get { return false; }
		}

		public bool IsCompleted {
			// Compare-exchange with equal values serves as an atomic read.
			get { return (Interlocked.CompareExchange(ref _completed, 0, 0) != 0); }
		}

		public Thread Thread {
			get { return _thread; }
		}
	}
}
