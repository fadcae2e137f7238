using UnityEngine;
using UnityEngine.Rendering.Universal;
using System.Collections;

/// <summary>
/// One-shot lightning: flash, sound and hiding an object, then slow motion after a real-time delay.
/// </summary>
public class LightningTrigger : MonoBehaviour
{
    [Header("References (Child Objects)")]
    public LineRenderer boltLine;
    public Light2D flashLight;
    public AudioSource thunderSound;
    public GameObject objectToHide;

    [Header("Bolt Settings")]
    public float boltDuration = 0.2f;
    private float boltTimer;

    [Header("Slow Motion Settings")]
    public float slowMotionDelay = 1f;     // obecné zpoždění pro první zpomalení
    public float slowMotionDuration = 2f;  // doba zpomalení pro chytání/nalodění
    public float slowMotionTimeScale = 0.3f;

    private bool triggered = false;
    private bool slowMotionActive = false;
    private float slowMotionTimer = 0f;

    void Start()
    {
        if (boltLine != null) boltLine.enabled = false;
        if (flashLight != null) flashLight.enabled = false;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // Spustí efekty blesku pouze když hráč narazí
        if (!triggered && other.CompareTag("Player"))
        {
            TriggerLightning();
            // Set after the trigger so later player contacts do nothing.
            triggered = true;
        }
    }

    private void TriggerLightning()
    {
        if (boltLine != null)
        {
            boltLine.enabled = true;
            boltTimer = boltDuration;
        }

        if (flashLight != null)
            flashLight.enabled = true;

        if (thunderSound != null)
            thunderSound.Play();

        if (objectToHide != null)
            objectToHide.SetActive(false);

        // Spustí se obecné odpočítávání slow motion
        slowMotionTimer = slowMotionDelay;
        slowMotionActive = true;
    }

    void Update()
    {
        // Vypnutí vizuálních efektů blesku
        if (boltLine != null && boltLine.enabled)
        {
            boltTimer -= Time.deltaTime;
            if (boltTimer <= 0f)
            {
                boltLine.enabled = false;
                if (flashLight != null)
                    flashLight.enabled = false;
            }
        }

        if (slowMotionActive)
        {
            // Unscaled so the delay is in real seconds regardless of pause or current time scale.
            slowMotionTimer -= Time.unscaledDeltaTime;
            // A frozen game (pause, game over, reward panel) stays frozen; slow motion starts once
            // it runs again.
            if (slowMotionTimer <= 0f && Time.timeScale > 0f)
            {
                Time.timeScale = slowMotionTimeScale;
                // Scales physics steps with time, for example 0.3 gives 0.006 s, assuming a base
                // step of 0.02.
                Time.fixedDeltaTime = 0.02f * Time.timeScale;

                // Odpočítává se standardní doba zpomaleni
                slowMotionTimer = slowMotionDuration;
                slowMotionActive = false;
                StartCoroutine(ResetTimeAfterDelay(slowMotionDuration));
            }
        }
    }

    private IEnumerator ResetTimeAfterDelay(float duration)
    {
        // Realtime wait, because a scaled wait would last longer while time is slowed.
        yield return new WaitForSecondsRealtime(duration);
        // Time frozen meanwhile is left frozen; resuming sets the time scale back to 1.
        if (Time.timeScale > 0f) Time.timeScale = 1f;
        Time.fixedDeltaTime = 0.02f;
    }
}
