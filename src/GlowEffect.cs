/*
 * Pulses the sprite's alpha between minAlpha and maxAlpha every frame and leaves its color
 * channels unchanged.
 */
using UnityEngine;

public class GlowEffect : MonoBehaviour
{
    [SerializeField] private float pulseSpeed = 2f;
    [SerializeField] private float minAlpha = 0.3f;
    [SerializeField] private float maxAlpha = 0.8f;

    private SpriteRenderer _sr;

    void Awake()
    {
        _sr = GetComponent<SpriteRenderer>();
    }

    void Update()
    {
        if (_sr == null) return;
        
        // PingPong runs from 0 to 1 and back, so with pulseSpeed 2 one full fade in and out takes
        // 1 second.
        float alpha = Mathf.Lerp(minAlpha, maxAlpha, Mathf.PingPong(Time.time * pulseSpeed, 1f));
        Color c = _sr.color;
        c.a = alpha;
        _sr.color = c;
    }
}
