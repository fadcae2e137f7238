/*
 * Tracks NLO health starting from maxLives and lowers it through TakeDamage with a flicker. It
 * raises onNLODeath when health reaches zero, and AddLife restores health up to the cap.
 */
using UnityEngine;
using UnityEngine.Events;

[DisallowMultipleComponent]
public class NLODamage : MonoBehaviour
{
    [Header("NLO Health Settings")]
    public int maxLives = 3;

    private int currentLives;

    [Header("Events")]
    public UnityEvent onNLODeath;

    void Awake()
    {
        currentLives = maxLives;
    }

    public void TakeDamage(int amount = 1)
    {
        // A destroyed NLO takes no more hits, so onNLODeath fires once.
        if (currentLives <= 0) return;

        // For example, with 2 lives, TakeDamage(5) gives -3, which is clamped to 0, and the death
        // event fires.
        currentLives -= amount;
        // Lives are clamped at zero.
        currentLives = Mathf.Max(0, currentLives);

        Debug.Log("NLO took damage! Remaining lives: " + currentLives);

        PlayerFlicker flicker = GetComponent<PlayerFlicker>();
        if (flicker != null)
        {
            flicker.TriggerFlicker();
        }

        if (currentLives <= 0)
        {
            Debug.Log("NLO destroyed!");
            onNLODeath?.Invoke();
        }
    }

    public int CurrentLives => currentLives;

    public void AddLife(int amount = 1)
    {
        currentLives += amount;
        // Capped so that added lives never push health above maxLives. For example, 3 of 3 plus 1
        // stays at 3.
        currentLives = Mathf.Min(currentLives, maxLives);
    }
}
