// Stand-in for the "Advanced C# Messenger" (Unify wiki): named events with typed listeners. An event name
// stays in eventTable while it has a listener; a broadcast with no listener does nothing.
using System;
using System.Collections.Generic;

public delegate void Callback();
public delegate void Callback<T>(T arg1);
public delegate void Callback<T, U>(T arg1, U arg2);
public delegate void Callback<T, U, V>(T arg1, U arg2, V arg3);

public static class Messenger
{
    /// <summary>
    /// Entries here stay until their last listener is removed, even across scene loads. The Unify
    /// messenger clears its table on each level load, except for events marked permanent.
    /// </summary>
    public static Dictionary<string, Delegate> eventTable = new Dictionary<string, Delegate>();

    static void Add(string eventType, Delegate listener)
    {
        Delegate d;
        if (eventTable.TryGetValue(eventType, out d) && d != null && d.GetType() != listener.GetType())
            throw new ListenerException(string.Format("Attempting to add listener with inconsistent signature for event type {0}. Current listeners have type {1} and listener being added has type {2}", eventType, d.GetType().Name, listener.GetType().Name));
        eventTable[eventType] = Delegate.Combine(d, listener);
    }

    static void Remove(string eventType, Delegate listener)
    {
        Delegate d;
        // Removing a listener from an event name that has no entry is silently ignored here. The
        // Unify messenger throws a ListenerException for it.
        if (!eventTable.TryGetValue(eventType, out d)) return;
        d = Delegate.Remove(d, listener);
        if (d == null) eventTable.Remove(eventType);
        else eventTable[eventType] = d;
    }

    static T Listeners<T>(string eventType) where T : class
    {
        Delegate d;
        if (!eventTable.TryGetValue(eventType, out d) || d == null) return null;
        var cb = d as T;
        if (cb == null) throw new BroadcastException(string.Format("Broadcasting message \"{0}\" but listeners have a different signature than the broadcaster.", eventType));
        return cb;
    }

    public static void AddListener(string eventType, Callback handler) { Add(eventType, handler); }
    public static void AddListener<T>(string eventType, Callback<T> handler) { Add(eventType, handler); }
    public static void AddListener<T, U>(string eventType, Callback<T, U> handler) { Add(eventType, handler); }
    public static void AddListener<T, U, V>(string eventType, Callback<T, U, V> handler) { Add(eventType, handler); }

    public static void RemoveListener(string eventType, Callback handler) { Remove(eventType, handler); }
    public static void RemoveListener<T>(string eventType, Callback<T> handler) { Remove(eventType, handler); }
    public static void RemoveListener<T, U>(string eventType, Callback<T, U> handler) { Remove(eventType, handler); }
    public static void RemoveListener<T, U, V>(string eventType, Callback<T, U, V> handler) { Remove(eventType, handler); }

    public static void Broadcast(string eventType) { var cb = Listeners<Callback>(eventType); if (cb != null) cb(); }
    public static void Broadcast<T>(string eventType, T arg1) { var cb = Listeners<Callback<T>>(eventType); if (cb != null) cb(arg1); }
    public static void Broadcast<T, U>(string eventType, T arg1, U arg2) { var cb = Listeners<Callback<T, U>>(eventType); if (cb != null) cb(arg1, arg2); }
    public static void Broadcast<T, U, V>(string eventType, T arg1, U arg2, V arg3) { var cb = Listeners<Callback<T, U, V>>(eventType); if (cb != null) cb(arg1, arg2, arg3); }

    public class BroadcastException : Exception { public BroadcastException(string msg) : base(msg) { } }
    public class ListenerException : Exception { public ListenerException(string msg) : base(msg) { } }
}
