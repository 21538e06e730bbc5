/*
 * A synchronous holder for either a value or a captured exception, with chainable steps. Reading
 * Value rethrows the stored exception. Then maps to a new promise and carries an existing error
 * forward. Assert and Invoke mark or capture failures on the same instance. The Except overloads
 * recover by replacing the value and clearing the error, and Finally clears any error before
 * mapping.
 */
using System;

namespace PandA.Utils
{
	public class Promise<T>
	{
		protected T _value;

		public T Value
		{
			get
			{
				if (Exception is not null)
					throw Exception;
				return _value;
			}
			protected set => _value = value;
		}

		public Exception Exception { get; protected set; }

		public Promise(in T value) => Value = value;

		public Promise<TResult> Then<TResult>(Func<T, TResult> func)
		{
			// The existing error passes to the new promise unchanged, and func is not called.
			if (Exception is not null)
				return new(default) { Exception = Exception };
			Promise<TResult> promise = new(default);
			try
			{
				// A null func yields a promise with the default value and no error.
				if (func is not null)
					promise.Value = func(Value);
			}
			catch (Exception ex)
			{
				promise.Exception = ex;
			}
			return promise;
		}

		public Promise<T> Assert(Func<T, bool> predicate)
		{
			// Calling Assert on a promise that has already failed throws the stored exception from
			// Value, and the predicate is not called.
			if (!predicate(Value))
				Exception = new InvalidOperationException();
			return this;
		}

		public Promise<T> Invoke(Action<T> action)
		{
			try
			{
				// If the promise has already failed, reading Value throws inside the try, so the
				// action is skipped and the same exception is stored again.
				action?.Invoke(Value);
			}
			catch (Exception ex)
			{
				Exception = ex;
			}

			return this;
		}

		public Promise<T> Except(T value)
		{
			if (Exception is not null)
				Value = value;
			Exception = null;
			return this;
		}

		public Promise<T> Except(Func<Promise<T>, T> func)
		{
			// func receives this promise while Exception is still set, so reading its Value inside
			// func would throw. Use Exception or a captured value instead.
			if (Exception is not null)
				Value = func(this);
			Exception = null;
			return this;
		}

		public Promise<T> Except<TExcept>(Func<Promise<T>, T> func)
		{
			// Matching uses the runtime type, so subclasses match. Other exceptions stay stored
			// for a later Except, and a promise with no error never matches.
			if (Exception is TExcept)
			{
				Value = func(this);
				Exception = null;
			}
			return this;
		}

		public Promise<T> Except<TExcept1, TExcept2>(Func<Promise<T>, T> func)
		{
			if (Exception is TExcept1 || Exception is TExcept2)
			{
				Value = func(this);
				Exception = null;
			}
			return this;
		}

		public Promise<T> Except<TExcept1, TExcept2, TExcept3>(Func<Promise<T>, T> func)
		{
			if (Exception is TExcept1 || Exception is TExcept2 || Exception is TExcept3)
			{
				Value = func(this);
				Exception = null;
			}
			return this;
		}

		public Promise<T> Except<TExcept1, TExcept2, TExcept3, TExcept4>(Func<Promise<T>, T> func)
		{
			if (Exception is TExcept1 || Exception is TExcept2 || Exception is TExcept3 || Exception is TExcept4)
			{
				Value = func(this);
				Exception = null;
			}
			return this;
		}

		public Promise<T> Except<TExcept1, TExcept2, TExcept3, TExcept4, TExcept5>(Func<Promise<T>, T> func)
		{
			if (Exception is TExcept1 || Exception is TExcept2 || Exception is TExcept3 || Exception is TExcept4 || Exception is TExcept5)
			{
				Value = func(this);
				Exception = null;
			}
			return this;
		}

		public Promise<T> Except<TExcept1, TExcept2, TExcept3, TExcept4, TExcept5, TExcept6>(Func<Promise<T>, T> func)
		{
			if (Exception is TExcept1 || Exception is TExcept2 || Exception is TExcept3 || Exception is TExcept4 || Exception is TExcept5 || Exception is TExcept6)
			{
				Value = func(this);
				Exception = null;
			}
			return this;
		}

		public Promise<T> Except<TExcept1, TExcept2, TExcept3, TExcept4, TExcept5, TExcept6, TExcept7>(Func<Promise<T>, T> func)
		{
			if (Exception is TExcept1 || Exception is TExcept2 || Exception is TExcept3 || Exception is TExcept4 || Exception is TExcept5 || Exception is TExcept6 || Exception is TExcept7)
			{
				Value = func(this);
				Exception = null;
			}
			return this;
		}

		public Promise<T> Except<TExcept1, TExcept2, TExcept3, TExcept4, TExcept5, TExcept6, TExcept7, TExcept8>(Func<Promise<T>, T> func)
		{
			if (Exception is TExcept1 || Exception is TExcept2 || Exception is TExcept3 || Exception is TExcept4 || Exception is TExcept5 || Exception is TExcept6 || Exception is TExcept7 || Exception is TExcept8)
			{
				Value = func(this);
				Exception = null;
			}
			return this;
		}

		public Promise<TResult> Finally<TResult>(Func<T, TResult> func)
		{
			// Clearing first means Value returns the stored value instead of throwing. After a
			// failed Then, that value is default.
			Exception = null;
			Promise<TResult> promise = new(default);
			try
			{
				if (func is not null)
					promise.Value = func(Value);
			}
			catch (Exception ex)
			{
				promise.Exception = ex;
			}
			return promise;
		}
	}
}
