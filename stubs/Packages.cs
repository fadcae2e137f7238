// Stand-in for the Unity engine's UnityEvent and SceneManager, and for the Unity packages the scripts use:
// UnityEngine.UI (Button), TextMeshPro (TMPro), Cinemachine (Unity.Cinemachine) and URP's Light2D
// (UnityEngine.Rendering.Universal). Not those packages: fields the host reads and sets, and events it invokes.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new();

        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);
        public void RemoveAllListeners() => listeners.Clear();

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray()) call();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    /// <summary>Scenes are builders the host registers with Host.AddScene.</summary>
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) => Host.LoadScene(sceneBuildIndex);
        public static Scene GetActiveScene() => new() { buildIndex = Host.sceneIndex };
    }
}

namespace UnityEngine.UI
{
    /// <summary>The host clicks it with onClick.Invoke().</summary>
    public class Button : Behaviour
    {
        public UnityEvent onClick = new();
    }
}

namespace UnityEngine.Rendering.Universal
{
    public class Light2D : Behaviour { }
}

namespace TMPro
{
    public class TextMeshProUGUI : Behaviour
    {
        public string text;
    }

    public class TMP_Dropdown : Behaviour
    {
        public int value;
    }
}

namespace Unity.Cinemachine
{
    public class CinemachineCamera : Behaviour
    {
        public Transform Follow;
    }

    public class CinemachineFollow : Behaviour
    {
        public TrackerSettings TrackerSettings;
    }

    public struct TrackerSettings
    {
        public Vector3 PositionDamping;
    }
}
