/*
 * Upward wind zone: a trigger box sized from effectHeight pushes each Rigidbody2D inside it up
 * every physics step. The force fades linearly from full at the base to a chosen fraction at the
 * top. Each push also tries to play a clip at a random pitch, limited by one shared cooldown.
 * Editor gizmos show the zone and its direction.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
[RequireComponent(typeof(AudioSource))]
public class Ventilator2D : MonoBehaviour
{
    [Header("Ventilator Settings")]
    [SerializeField][Tooltip("Maximum upward force applied at the base of the ventilator")] 
    private float ventilatorPower = 10f;

    [SerializeField][Tooltip("Height of the ventilator effect area")] 
    private float effectHeight = 5f;

    [Header("Force Falloff")]
    [SerializeField][Range(0f, 1f)][Tooltip("How the force weakens with distance: 0 = constant, 1 = linear falloff")] 
    private float forceFalloff = 0.5f;

    [Header("Audio")]
    [SerializeField] private AudioClip ventilatorClip;
    [SerializeField] private float audioCooldown = 0.25f;
    [SerializeField] private Vector2 pitchRange = new Vector2(0.9f, 1.1f);

    private BoxCollider2D _triggerCollider;
    private AudioSource _audioSource;
    /// <summary>
    /// Starts far in the past so the first push plays a sound at once.
    /// </summary>
    private float _lastAudioTime = -10f;

    private void Awake()
    {
        _triggerCollider = GetComponent<BoxCollider2D>();
        _triggerCollider.isTrigger = true;

        _audioSource = GetComponent<AudioSource>();
        _audioSource.playOnAwake = false;
        _audioSource.loop = false;

        // The height follows effectHeight and the box stands on the base; the collider width set in
        // the editor is kept.
        UpdateTriggerSize();
    }

    /// <summary>
    /// Runs in the editor when values change, so the box follows effectHeight before play; the
    /// collider may not be cached yet.
    /// </summary>
    private void OnValidate()
    {
        if (_triggerCollider == null)
            _triggerCollider = GetComponent<BoxCollider2D>();

        if (_triggerCollider != null)
            UpdateTriggerSize();
    }

    private void UpdateTriggerSize()
    {
        _triggerCollider.size = new Vector2(_triggerCollider.size.x, effectHeight);
        // E.g. height 5 gives size y 5 and offset y 2.5.
        _triggerCollider.offset = new Vector2(_triggerCollider.offset.x, effectHeight / 2f);
    }

    private void OnTriggerStay2D(Collider2D other)
    {
        // Looks only on the collider's own object, not its parents.
        Rigidbody2D rb = other.GetComponent<Rigidbody2D>();
        if (rb == null) return;

        // Compute normalized height above ventilator base (0 at base, 1 at top)
        float normalizedHeight = Mathf.Clamp01((other.transform.position.y - transform.position.y) / effectHeight);

        // Apply falloff: interpolate between 1 (full power at base) and (1 - forceFalloff) at top
        float powerMultiplier = Mathf.Lerp(1f, 1f - forceFalloff, normalizedHeight);

        // Apply upward force
        float finalForce = ventilatorPower * powerMultiplier;
        // Example: effectHeight 5, body 2.5 above the base and falloff 0.5 give height 0.5,
        // multiplier Lerp(1, 0.5, 0.5) = 0.75 and force 7.5 at power 10; bodies below the base get
        // the full force and bodies above the top get half.
        rb.AddForce(Vector2.up * finalForce);

        // Play ventilator sound
        PlayVentilatorSound();
    }

    private void PlayVentilatorSound()
    {
        if (ventilatorClip == null) return;

        // Uses scaled time, so the cooldown stretches in slow motion and does not run out while
        // time is frozen.
        if (Time.time < _lastAudioTime + audioCooldown) return;

        _audioSource.pitch = Random.Range(pitchRange.x, pitchRange.y);
        _audioSource.PlayOneShot(ventilatorClip);
        _lastAudioTime = Time.time;
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = new Color(0f, 1f, 1f, 0.3f);

        BoxCollider2D col = GetComponent<BoxCollider2D>();
        if (col != null)
        {
            Vector3 center = transform.position + new Vector3(col.offset.x, col.offset.y, 0f);
            // Height uses effectHeight rather than the collider size, matching it once
            // UpdateTriggerSize has run.
            Vector3 size = new Vector3(col.size.x, effectHeight, 0.1f);
            Gizmos.DrawCube(center, size);
        }

        // Draw small upward arrow above the ventilator
        Gizmos.color = Color.cyan;
        Vector3 basePos = transform.position;
        Vector3 topPos = basePos + Vector3.up * effectHeight;
        Gizmos.DrawLine(basePos, topPos);

        // Arrowhead: two strokes from the tip, 0.3 down and 0.15 to each side.
        Vector3 arrowSize = Vector3.up * 0.3f;
        Gizmos.DrawLine(topPos, topPos - arrowSize + Vector3.left * 0.15f);
        Gizmos.DrawLine(topPos, topPos - arrowSize + Vector3.right * 0.15f);
    }
}
