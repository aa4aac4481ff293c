// Each test starts from a reset engine, a fresh persistent data folder and an English system.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    protected readonly string DataPath;

    protected GameTest()
    {
        // Host is static and shared, which is why parallel runs are off; each test gets a fresh
        // host and its own temp data folder, so saved state never leaks between tests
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
        // a leftover locked file must not fail the test, so the IOException is ignored
        try { Directory.Delete(DataPath, true); } catch (IOException) { }
    }

    // the scripts' own exceptions end up here, as Unity logs them
    protected static void NoErrors() { Assert.Empty(Host.Exceptions); }

    protected static bool Logged(string text) { return Host.Log.Exists(l => l.Contains(text)); }

    // the parental gate's picture quiz: the answer slot that shows (or does not show) the asked picture
    protected static GameObject Answer(bool right)
    {
        string answer = null;
        foreach (Transform q in GameObject.Find("question").transform)
            if (q.GetComponent<Renderer>().enabled) answer = q.name.Substring(q.name.Length - 1);
        foreach (Transform slot in GameObject.Find("answers").transform)
            if ((slot.GetChild(0).name == answer) == right) return slot.gameObject;
        return null;
    }
}
