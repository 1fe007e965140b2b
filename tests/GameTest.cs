using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in is one world per process, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts as a new launch with its own data folder. Make builds objects as a scene
/// holds them; Frames steps the engine's loop and fails on any script exception.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    protected GameTest() => Relaunch();

    protected void Relaunch()
    {
        Host.SceneLoaded = null;
        Host.Reset(DataPath);
    }

    public void Dispose()
    {
        Host.Reset(DataPath);
        Directory.Delete(DataPath, true);
    }

    protected static GameObject Make(string name, Transform parent = null, params Type[] components)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        foreach (Type t in components) go.AddComponent(t);
        return go;
    }

    protected static T Add<T>(string name, Transform parent = null) where T : Component =>
        Make(name, parent, typeof(T)).GetComponent<T>();

    protected static void Frames(int count = 1, float deltaTime = 0.02f)
    {
        for (int i = 0; i < count; i++)
        {
            int seen = Host.Log.Count;
            Host.Step(deltaTime);
            Assert.Equal("", string.Join("\n", Host.Log.Skip(seen).Where(l => l.StartsWith("Error: Exception"))));
        }
    }

    protected static bool Logged(string text) => Host.Log.Any(l => l.Contains(text));
}
