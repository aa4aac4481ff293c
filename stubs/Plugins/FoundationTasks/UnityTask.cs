// Stand-in for Foundation.Tasks' UnityTask (Nicholas Ventimiglia): Run on a thread-pool thread, RunOnMain
// queued to the engine's main thread (drained in the Update of a hidden persistent dispatcher object), Delay.
// Engine objects may only be created on the main thread, so the dispatcher is created
// lazily by Run() (the game calls it from the main thread) or by RunOnMain() when it is not called from a
// UnityTask.Run worker; RunOnMain from a worker only enqueues. A destroyed dispatcher (== null) is recreated
// the same way. A worker posts to the queue that was current when it was started, so actions queued by
// workers running across a reset are dropped.
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace Foundation.Tasks
{
    public static class UnityTask
    {
        static Queue<Action> _mainQueue = new Queue<Action>();
        static UnityTaskDispatcher _dispatcher = null;
        [ThreadStatic] static Queue<Action> _workerQueue;

        static Queue<Action> MainQueue
        {
            get
            {
                if (_mainQueue == null) Interlocked.CompareExchange(ref _mainQueue, new Queue<Action>(), null);
                return _mainQueue;
            }
        }

        public static void Run(Action action)
        {
            Queue<Action> q = _workerQueue ?? MainQueue;
            if (_workerQueue == null) EnsureDispatcher();
            ThreadPool.QueueUserWorkItem(_ =>
            {
                _workerQueue = q;
                try { action(); }
                catch (Exception e) { RunOnMain(() => Debug.LogException(e)); }
                finally { _workerQueue = null; }
            });
        }

        public static void RunOnMain(Action action)
        {
            Queue<Action> q = _workerQueue ?? MainQueue;
            lock (q) q.Enqueue(action);
            if (_workerQueue == null) EnsureDispatcher();
        }

        public static void Delay(int milliseconds)
        {
            if (milliseconds > 0) Thread.Sleep(milliseconds);
        }

        static void EnsureDispatcher()
        {
            if (_dispatcher != null) return;
            var go = new GameObject("UnityTaskDispatcher");
            go.hideFlags = HideFlags.HideAndDontSave;
            UnityEngine.Object.DontDestroyOnLoad(go);
            _dispatcher = go.AddComponent<UnityTaskDispatcher>();
        }

        internal static void Drain()
        {
            Queue<Action> q = MainQueue;
            Action[] actions;
            lock (q)
            {
                actions = q.ToArray();
                q.Clear();
            }
            foreach (Action a in actions)
            {
                try { if (a != null) a(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    internal sealed class UnityTaskDispatcher : MonoBehaviour
    {
        void Update() { UnityTask.Drain(); }
    }
}
