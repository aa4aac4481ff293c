// Each test starts from a reset engine, a fresh persistent data folder and an English system.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    protected readonly string DataPath;

    protected GameTest()
    {
        Host.Reset();
        Host.Out = null;
        Host.SystemLanguage = SystemLanguage.English;
        DataPath = Path.Combine(Path.GetTempPath(), "woc-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataPath);
        Host.PersistentDataPath = DataPath;
    }

    public virtual void Dispose()
    {
        Host.Reset();
        try { Directory.Delete(DataPath, true); } catch (IOException) { }
    }

    // the scripts' own exceptions end up here, as Unity logs them
    protected static void NoErrors() { Assert.Empty(Host.Exceptions); }

    protected static bool Logged(string text) { return Host.Log.Exists(l => l.Contains(text)); }

    protected static T Field<T>(object o, string name)
    {
        for (var t = o.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (f != null) return (T)f.GetValue(o);
        }
        throw new ArgumentException(name);
    }
}
