using UnityEngine;
using System.Collections;

/// <summary>
/// Simple flickering effect that shakes the player's position when hit.
/// </summary>
public class PlayerFlicker : MonoBehaviour
{
    [Header("Flicker Settings")]
    [SerializeField] private float flickerDuration = 0.5f; // How long the shake lasts
    [SerializeField] private float shakeIntensity = 0.1f; // How much to shake
    [SerializeField] private int shakeCount = 5; // Number of shakes during duration

    private Vector3 _originalPosition;
    private bool _isFlickering = false;

    private void Awake()
    {
        _originalPosition = transform.localPosition;
    }

    /// <summary>
    /// Triggers the shake flicker effect.
    /// </summary>
    public void TriggerFlicker()
    {
        // A hit during a shake is ignored rather than restarting it, so the rest position is not
        // captured mid-shake.
        if (_isFlickering) return;
        
        if (_flickerCoroutine != null)
        {
            StopCoroutine(_flickerCoroutine);
        }
        
        _flickerCoroutine = StartCoroutine(FlickerRoutine());
    }

    private System.Collections.IEnumerator FlickerRoutine()
    {
        _isFlickering = true;
        // Recaptured each time so the shake centres on where the object is now, not where it was
        // in Awake.
        _originalPosition = transform.localPosition;

        float elapsed = 0f;
        // Example: 0.5 s over 5 shakes gives 0.1 s between offsets. shakeCount must be above 0.
        float shakeInterval = flickerDuration / shakeCount;

        while (elapsed < flickerDuration)
        {
            // Random shake in all directions
            float shakeX = Random.Range(-shakeIntensity, shakeIntensity);
            float shakeY = Random.Range(-shakeIntensity, shakeIntensity);
            
            transform.localPosition = _originalPosition + new Vector3(shakeX, shakeY, 0f);
            
            yield return new WaitForSeconds(shakeInterval);
            elapsed += shakeInterval;
            // Follows any movement made during the wait, so the shake does not hold the object in
            // place.
            _originalPosition = transform.localPosition - new Vector3(shakeX, shakeY, 0f);
        }

        // Reset to original position
        transform.localPosition = _originalPosition;
        _isFlickering = false;
    }

    private Coroutine _flickerCoroutine;

    private void OnDisable()
    {
        if (_flickerCoroutine != null)
        {
            StopCoroutine(_flickerCoroutine);
            _flickerCoroutine = null;
        }
        
        // Reset position when disabled mid-shake
        if (_isFlickering) transform.localPosition = _originalPosition;
        _isFlickering = false;
    }
}
