using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The stand-in's engine state is static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds the scene pieces tests share in the stand-in, starting from an empty scene, and reads the console,
/// where the game's log lines and sounds ("Sound: clip") go.
/// </summary>
public abstract class SceneTest : IDisposable
{
    readonly StringWriter console = new();
    readonly TextWriter previousOut = Console.Out;

    protected SceneTest()
    {
        Host.Reset();
        Console.SetOut(console);
    }

    public void Dispose() => Console.SetOut(previousOut);

    protected string Output => console.ToString();

    protected int Count(string line) => Output.Split('\n', StringSplitOptions.TrimEntries).Count(l => l == line);

    protected static GameObject Box(string name, float x, float y, float width = 1f, float height = 1f, bool trigger = false, string tag = "Untagged")
    {
        var go = new GameObject(name) { tag = tag };
        go.transform.position = new Vector3(x, y);
        var box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        box.isTrigger = trigger;
        return go;
    }

    /// <summary>A box tagged Ground whose top is at y = 0.</summary>
    protected static GameObject Ground(float x = 0f, float width = 40f) => Box("Ground", x, -0.5f, width, 1f, tag: "Ground");

    /// <summary>A 1 x 2 body tagged Player on the Player layer; at y = 1 it stands on Ground.</summary>
    protected static GameObject Player(float x = 0f, float y = 1f)
    {
        GameObject player = Box("Player", x, y, 1f, 2f, tag: "Player");
        player.layer = 6;
        player.AddComponent<Rigidbody2D>();
        return player;
    }

    protected static T Add<T>(GameObject go, params (string field, object value)[] fields) where T : Component
    {
        T component = go.AddComponent<T>();
        foreach (var (field, value) in fields) Host.Set(component, field, value);
        return component;
    }

    protected static AudioClip Clip(string name, float seconds = 0.5f) => AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false);

    protected static GameObject Hidden(string name)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    protected static void Hold(KeyCode key, float seconds)
    {
        Host.Press(key);
        Host.Run(seconds);
        Host.Release(key);
    }
}
