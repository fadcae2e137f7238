/*
 * Plays its AudioSource clip when an object tagged Player enters its collider, which Awake forces
 * to be a trigger. It can be set to replay on later entries, and it can destroy itself once the
 * clip's length has passed.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
[RequireComponent(typeof(Collider2D))]
public class PlayerVoiceTrigger : MonoBehaviour
{
    [Header("Voice Settings")]
    [SerializeField] private bool playOnlyOnce = true;
    [SerializeField] private bool destroyAfterPlay = true;

    private AudioSource _audio;
    private bool _played;

    private void Awake()
    {
        _audio = GetComponent<AudioSource>();
        GetComponent<Collider2D>().isTrigger = true;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (!other.CompareTag("Player")) return;
        if (playOnlyOnce && _played) return;

        _audio.PlayOneShot(_audio.clip);
        _played = true;

        if (destroyAfterPlay)
            Destroy(gameObject, _audio.clip.length);
    }
}
