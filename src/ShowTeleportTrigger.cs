/*
 * One-shot 2D trigger: the teleport object starts hidden, and the first Player to enter stops the
 * rain, reveals it and starts a coroutine that briefly slows time, then restores normal speed.
 */
using UnityEngine;
using System.Collections;

public class ShowTeleportTrigger : MonoBehaviour
{
    [Header("Assign your teleport GameObject here")]
    public GameObject teleportObject;

    [Header("Reference to the RainTrigger script")]
    public RainTrigger rainTrigger;

    [Header("Slow Motion Settings")]
    [Tooltip("Delay in seconds before slow motion starts")]
    public float slowMotionDelay = 1f;

    [Tooltip("Time scale during slow motion")]
    public float slowMotionTimeScale = 0.3f;

    [Tooltip("Duration of slow motion in seconds")]
    public float slowMotionDuration = 2f;

    /// <summary>
    /// Set on the first Player entry so later entries do nothing.
    /// </summary>
    private bool triggered = false;

    void Start()
    {
        if (teleportObject != null)
        {
            teleportObject.SetActive(false);
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (!triggered && other.CompareTag("Player"))
        {
            triggered = true;

            if (rainTrigger != null)
            {
                rainTrigger.StopRain();
            }

            if (teleportObject != null)
            {
                teleportObject.SetActive(true);
            }

            StartCoroutine(StartSlowMotionAfterDelay());
        }
    }

    private IEnumerator StartSlowMotionAfterDelay()
    {
        // Real-time waits keep the delay and duration in wall-clock seconds, unaffected by the
        // slowed or frozen time scale.
        yield return new WaitForSecondsRealtime(slowMotionDelay);
        // Waits while the game is frozen (pause, game over, reward panel), so as not to unfreeze it.
        while (Time.timeScale == 0f) yield return null;

        Time.timeScale = slowMotionTimeScale;
        // Scales the physics step with time so physics still runs every 0.02 real seconds; at 0.3
        // this gives 0.006.
        Time.fixedDeltaTime = 0.02f * Time.timeScale;

        yield return new WaitForSecondsRealtime(slowMotionDuration);

        // Time frozen meanwhile is left frozen; resuming sets the time scale back to 1.
        if (Time.timeScale > 0f) Time.timeScale = 1f;
        // The step is reset even if time stayed frozen.
        Time.fixedDeltaTime = 0.02f;
    }
}
