using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class BreakableBranch : MonoBehaviour
{
    private AudioSource _audio;
    private bool _broken;

    private void Awake()
    {
        _audio = GetComponent<AudioSource>();
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // Contacts keep arriving during the 0.1-second delay before destruction; without this
        // guard each would replay the sound and reschedule Destroy.
        if (_broken)
        {
            return;
        }

        if (!collision.gameObject.CompareTag("Player"))
        {
            return;
        }

        Break();
    }

    private void Break()
    {
        _broken = true;

        // Played at the branch's position rather than on its own audio source, which is destroyed
        // with the branch 0.1 seconds later and would cut the sound off.
        AudioSource.PlayClipAtPoint(_audio.clip, transform.position);

        // Remove the branch from the scene.
        Destroy(gameObject, 0.1f);
    }
}
