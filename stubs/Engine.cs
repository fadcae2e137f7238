// Stand-in for the Unity engine (UnityEngine services: Time, Input, Debug, Application, audio, renderers, Gizmos).
// Not the engine: sound is one console line naming the clip, and rendering is data for the host to read.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        internal static double now, realNow;

        public static float time => (float)now;
        public static float unscaledTime => (float)realNow;
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
    }

    public enum KeyCode { Space, Escape, A, D, P, S, W }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> held = new(), pressed = new();

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
    }

    public static class Application
    {
        public static void Quit() => Host.QuitRequested = true;
    }

    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new() { name = name, length = (float)lengthSamples / frequency };
    }

    /// <summary>The loudspeaker: every play writes "Sound: clip" to the console.</summary>
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool playOnAwake = true;
        public bool loop;
        public float pitch = 1f;

        public void Play() => Sound(clip);
        public void PlayOneShot(AudioClip oneShot) => Sound(oneShot);
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) => Sound(clip);

        static void Sound(AudioClip played)
        {
            if (played != null) Console.WriteLine("Sound: " + played.name);
        }
    }

    public sealed class ParticleSystem : Component { }

    public sealed class SpriteRenderer : Behaviour
    {
        public bool flipX;
        public Color color = Color.white;
    }

    public sealed class LineRenderer : Behaviour { }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
    }
}
