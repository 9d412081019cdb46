/*
 * Keeps an ordered, duplicate-free list of callbacks that are invoked together, in four variants
 * taking zero to three arguments. Each variant pairs a linked list with a dictionary from delegate
 * to its list node. The linked list fixes the call order as the order of first Add. The dictionary
 * lets Add reject repeats and lets Remove unlink a node without scanning the list. Call walks the
 * list from first to last and passes its arguments to every callback.
 */
using System;
using System.Collections.Generic;

namespace TMPro
{

    public class FastAction
    {
        /// <summary>
        /// Sets the invocation order; each node here has exactly one entry in lookup, and Add and
        /// Remove always change both collections together.
        /// </summary>
        LinkedList<Action> delegates = new LinkedList<Action>();
        /// <summary>
        /// Keys use delegate equality, so a delegate built again from the same method and target
        /// matches the one already stored.
        /// </summary>
        Dictionary<Action, LinkedListNode<Action>> lookup = new Dictionary<Action, LinkedListNode<Action>>();

        public void Add(Action rhs)
        {
            // A second Add of an equal delegate is ignored, so that callback still runs once per
            // Call; a null delegate makes the dictionary throw ArgumentNullException.
            if (lookup.ContainsKey(rhs))
                return;

            lookup[rhs] = delegates.AddLast(rhs);
        }

        public void Remove(Action rhs)
        {
            LinkedListNode<Action> node;

            // Removing a delegate that was never added, or was already removed, does nothing.
            if (lookup.TryGetValue(rhs, out node))
            {
                lookup.Remove(rhs);
                delegates.Remove(node);
            }
        }

        public void Call()
        {
            // With no callbacks First is null and the loop body never runs.
            for (LinkedListNode<Action> curr = delegates.First; curr != null; curr = curr.Next)
            {
                curr.Value();
            }
        }
    }

    /// <summary>
    /// Same structure as FastAction, with Call forwarding its one argument to each callback in
    /// order.
    /// </summary>
    public class FastAction<A>
    {
        LinkedList<Action<A>> delegates = new LinkedList<Action<A>>();
        Dictionary<Action<A>, LinkedListNode<Action<A>>> lookup = new Dictionary<Action<A>, LinkedListNode<Action<A>>>();

        public void Add(Action<A> rhs)
        {
            if (lookup.ContainsKey(rhs))
                return;

            lookup[rhs] = delegates.AddLast(rhs);
        }

        public void Remove(Action<A> rhs)
        {
            LinkedListNode<Action<A>> node;

            if (lookup.TryGetValue(rhs, out node))
            {
                lookup.Remove(rhs);
                delegates.Remove(node);
            }
        }

        public void Call(A a)
        {
            for (LinkedListNode<Action<A>> curr = delegates.First; curr != null; curr = curr.Next)
            {
                curr.Value(a);
            }
        }
    }

    public class FastAction<A, B>
    {
        LinkedList<Action<A, B>> delegates = new LinkedList<Action<A, B>>();
        Dictionary<Action<A, B>, LinkedListNode<Action<A, B>>> lookup = new Dictionary<Action<A, B>, LinkedListNode<Action<A, B>>>();

        public void Add(Action<A, B> rhs)
        {
            if (lookup.ContainsKey(rhs))
                return;

            lookup[rhs] = delegates.AddLast(rhs);
        }

        public void Remove(Action<A, B> rhs)
        {
            LinkedListNode<Action<A, B>> node;

            if (lookup.TryGetValue(rhs, out node))
            {
                lookup.Remove(rhs);
                delegates.Remove(node);
            }
        }

        public void Call(A a, B b)
        {
            for (LinkedListNode<Action<A, B>> curr = delegates.First; curr != null; curr = curr.Next)
            {
                curr.Value(a, b);
            }
        }
    }

    public class FastAction<A, B, C>
    {
        LinkedList<Action<A, B, C>> delegates = new LinkedList<Action<A, B, C>>();
        Dictionary<Action<A, B, C>, LinkedListNode<Action<A, B, C>>> lookup = new Dictionary<Action<A, B, C>, LinkedListNode<Action<A, B, C>>>();

        public void Add(Action<A, B, C> rhs)
        {
            if (lookup.ContainsKey(rhs))
                return;

            lookup[rhs] = delegates.AddLast(rhs);
        }

        public void Remove(Action<A, B, C> rhs)
        {
            LinkedListNode<Action<A, B, C>> node;

            if (lookup.TryGetValue(rhs, out node))
            {
                lookup.Remove(rhs);
                delegates.Remove(node);
            }
        }

        public void Call(A a, B b, C c)
        {
            for (LinkedListNode<Action<A, B, C>> curr = delegates.First; curr != null; curr = curr.Next)
            {
                curr.Value(a, b, c);
            }
        }
    }

}
