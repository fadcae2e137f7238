using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Tracks the player's remaining lives. When lives reach zero, a Unity Event is fired.
/// Attach to the Player GameObject.
///
/// Inspector setup:
///   OnPlayerDeath (UnityEvent) — invoked when lives reach zero.
/// </summary>
[DisallowMultipleComponent]
public class PlayerLives : MonoBehaviour
{
    [Header("Lives")]
    [SerializeField] private int lives = 3;

    [Header("Events")]
    public UnityEvent onPlayerDeath;

    private PlayerMovement _playerMovement;

    public int CurrentLives => lives;

    private void Awake()
    {
        _playerMovement = GetComponent<PlayerMovement>();
    }

    /// <summary>Reduces the player's life count by 1 (default).</summary>
    public void LoseLife(int amount = 1)
    {
        // A dead player takes no more hits, so onPlayerDeath fires once.
        if (lives <= 0) return;

        lives -= amount;
        // Lives are clamped at 0 and never go negative.
        lives = Mathf.Max(0, lives);

        if (_playerMovement != null)
            _playerMovement.PlayHurtSound();

        // Trigger flicker effect
        PlayerFlicker flicker = GetComponent<PlayerFlicker>();
        if (flicker != null)
        {
            flicker.TriggerFlicker();
        }

        // Fires on the hit that brings lives to 0.
        if (lives <= 0)
        {
            onPlayerDeath?.Invoke();
        }
    }

    /// <summary>Adds life(s), used by touching extra-life objects.</summary>
    public void AddLife(int amount = 1)
    {
        // Amounts below 1 still add one life, so this never reduces lives.
        int safeAmount = Mathf.Max(1, amount);
        lives += safeAmount;
    }
}
