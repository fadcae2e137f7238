/*
 * Animates a collectible by bobbing it and pulsing its scale around the position and scale it had
 * at Start. When the player touches it, it hides its sprite and collider, spawns the particle
 * effect and plays the sound at its position. It then destroys itself after the clip's length, or
 * after 0.1 seconds when there is no clip.
 */
using UnityEngine;

public class MushroomPowerUp : MonoBehaviour
{
    [Header("Visual Animation")]
    [SerializeField] private float bobbingAmplitude = 0.15f;
    [SerializeField] private float bobbingSpeed = 2f;
    [SerializeField] private float glowScaleAmount = 1.1f;
    [SerializeField] private float glowSpeed = 2f;

    [Header("Pickup Settings")]
    [SerializeField] private AudioClip pickupSound;
    [SerializeField] private ParticleSystem pickupEffect;

    private Vector3 startScale;
    private Vector3 startPos;
    private bool picked;
    private float destroyTimer;

    private SpriteRenderer spriteRenderer;
    private Collider2D col;

    void Start()
    {
        // Captured once so that bobbing and scaling oscillate around the placed values instead of
        // accumulating.
        startPos = transform.localPosition;
        startScale = transform.localScale;
        spriteRenderer = GetComponent<SpriteRenderer>();
        col = GetComponent<Collider2D>();
    }

    void Update()
    {
        if (!picked)
        {
            AnimateBobbing();
            AnimateGlow();
        }
        else
        {
            // Countdown for destruction after sound finishes
            destroyTimer -= Time.deltaTime;
            if (destroyTimer <= 0)
            {
                Destroy(gameObject);
            }
        }
    }

    private void AnimateBobbing()
    {
        float offset = Mathf.Sin(Time.time * bobbingSpeed) * bobbingAmplitude;
        transform.localPosition = startPos + new Vector3(0f, offset, 0f);
    }

    private void AnimateGlow()
    {
        // Slightly larger in size to create a glowing effect
        float scaleMultiplier = 1f + Mathf.Sin(Time.time * glowSpeed) * (glowScaleAmount - 1f);
        // With glowScaleAmount set to 1.1, the multiplier swings between 0.9 and 1.1, so the
        // mushroom also shrinks below its start size.
        transform.localScale = startScale * scaleMultiplier;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // Don't allow multiple pickups
        if (picked) return;
        
        // Only for the player
        if (!other.CompareTag("Player")) return;

        picked = true;

        // Hide the mushroom from the scene
        if (spriteRenderer) spriteRenderer.enabled = false;
        // Hiding rather than destroying keeps the object alive for the timer, and disabling the
        // collider blocks any further triggers.
        if (col) col.enabled = false;

        // Play visual effect
        if (pickupEffect != null)
        {
            Instantiate(pickupEffect, transform.position, Quaternion.identity);
        }

        // Play sound and determine destruction time
        if (pickupSound != null)
        {
            AudioSource.PlayClipAtPoint(pickupSound, transform.position);
            // PlayClipAtPoint plays on its own temporary object, so the timer only delays
            // destruction. The timer counts scaled time.
            destroyTimer = pickupSound.length;
        }
        else
        {
            // If there is no sound, destroy it almost immediately
            destroyTimer = 0.1f;
        }
    }
}
