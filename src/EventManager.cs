/*
 * A string-keyed event bus kept alive across scene loads. Register adds a handler to the
 * ListenerWrap for its key, creating the wrap on first use and refusing a handler already there.
 * Send calls every handler of a key in the order added, passing the same params array to each.
 * UnRegister(key, fun) drops one handler, UnRegister(key) drops the key with all its handlers, and
 * OnRecycled empties the whole map.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class EventManager : MonoSingleton<EventManager>
{
    /// <summary>
    /// Handlers take an untyped params array, so sender and listeners must agree on the order and
    /// types of the values for each key.
    /// </summary>
    public delegate void OnEvent(params object[] param);

    /// <summary>
    /// Maps each key to its handlers; 50 is only the initial capacity.
    /// </summary>
    private Dictionary<string, ListenerWrap> mAllListenerMap = new Dictionary<string, ListenerWrap>(50);

    void Awake()
    {
        DontDestroyOnLoad(this);
    }

    public bool Register(string key, OnEvent fun)
    {
        ListenerWrap wrap;
        if(!mAllListenerMap.TryGetValue(key, out wrap))
        {
            wrap = new ListenerWrap();
            mAllListenerMap.Add(key, wrap);
        }

        if (wrap.Add(fun))
        {
            return true;
        }

        Debug.LogError("Already Register Same Event:" + key);
        return false;
    }

    public void UnRegister(string key, OnEvent fun)
    {
        ListenerWrap wrap;
        if (mAllListenerMap.TryGetValue(key, out wrap))
        {
            wrap.Remove(fun);
        }
    }

    public void UnRegister(string key)
    {
        ListenerWrap wrap;
        if (mAllListenerMap.TryGetValue(key, out wrap))
        {
            wrap.RemoveAll();
            wrap = null;
            mAllListenerMap.Remove(key);
        }
    }

    /// <summary>
    /// Returns false only for a key not in the map; a key whose handlers were all removed one by
    /// one still returns true and calls nothing.
    /// </summary>
    public bool Send(string key, params object[] param)
    {
        ListenerWrap wrap;
        if (mAllListenerMap.TryGetValue(key, out wrap))
         {
            return wrap.Fire(param);
        }

        return false;
    }

    public void OnRecycled()
    {
        mAllListenerMap.Clear();
    }

    private class ListenerWrap
    {
        LinkedList<OnEvent> mEventList;

        public bool Fire(params object[] param)
        {
            if (mEventList == null)
            {
                return false;
            }
            // The nodes are saved before the first call. A listener removed during the call, by
            // itself or by another, has left the list (its List is null) and is skipped.
            var nodes = new List<LinkedListNode<OnEvent>>();
            for (var node = mEventList.First; node != null; node = node.Next)
            {
                nodes.Add(node);
            }
            foreach (var node in nodes)
            {
                if (node.List != null)
                {
                    node.Value(param);
                }
            }
            return true;
        }

        public bool Add(OnEvent listener)
        {
            if (mEventList == null)
            {
                mEventList = new LinkedList<OnEvent>();
            }

            // Contains uses delegate equality, which matches method and target, so the same
            // instance method of the same object cannot be registered twice for one key.
            if (mEventList.Contains(listener))
            {
                return false;
            }

            mEventList.AddLast(listener);
            return true;
        }

        public void Remove(OnEvent listener)
        {
            if (mEventList == null)
            {
                return;
            }
            // Removes the first matching handler if present; a handler that is not there is
            // ignored.
            mEventList.Remove(listener);
        }

        public void RemoveAll()
        {
            if (mEventList == null)
            {
                return;
            }
            mEventList.Clear();
        }
    }
}
