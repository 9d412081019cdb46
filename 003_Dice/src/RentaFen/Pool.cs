/*
 * Reuses instances of T through a stack: Get pops the most recently returned instance, or creates
 * a new one when the stack is empty, and Return pushes one back for later reuse.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace RentaFen
{
	public class Pool<T> where T : new()
	{
		Stack<T> instances = new Stack<T>();

		public T Get()
		{
			T instance = default(T);

			if (instances.Count>0)
			{
				instance = instances.Pop();
			}
			else
			{
				instance = default(T)!=null?default(T):(T)System.Activator.CreateInstance(typeof(T));
			}

			return instance;
		}

		public void Return(T instance)
		{
			instances.Push(instance);
		}
	}

}
