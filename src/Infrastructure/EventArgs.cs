/*
 * Carries one value of any type as event data; handlers can read or replace it.
 */
using System;

namespace commerce.Infrastructure
{	
	public class EventArgs<T> : EventArgs
	{
		private T _value;
		public T Value
		{
			get{ return _value; }
			set{ _value = value; }
		}

		public EventArgs(T v){ Value = v;}
	}
}
