// Stand-in for Siaqodb's ISqoQuery: a lazy query over a stored type that LINQ keeps as an ISqoQuery.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Sqo
{
	public interface ISqoQuery<T> : IEnumerable<T>
	{
		ISqoQuery<TResult> Cast<TResult>();
	}

	class SqoQuery<T> : ISqoQuery<T>
	{
		readonly IEnumerable<T> items;

		public SqoQuery(IEnumerable<T> items)
		{
			this.items = items;
		}

		public ISqoQuery<TResult> Cast<TResult>()
		{
			return new SqoQuery<TResult>(Enumerable.Cast<TResult>(items));
		}

		public IEnumerator<T> GetEnumerator()
		{
			return items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return items.GetEnumerator();
		}
	}

	public static class SqoQueryExtensions
	{
		public static ISqoQuery<T> Where<T>(this ISqoQuery<T> query, Func<T, bool> predicate)
		{
			return new SqoQuery<T>(Enumerable.Where(query, predicate));
		}

		public static ISqoQuery<TResult> Select<T, TResult>(this ISqoQuery<T> query, Func<T, TResult> selector)
		{
			return new SqoQuery<TResult>(Enumerable.Select(query, selector));
		}

		public static T FirstOrDefault<T>(this ISqoQuery<T> query)
		{
			return Enumerable.FirstOrDefault(query);
		}
	}
}
