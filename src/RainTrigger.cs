using UnityEngine;

/// <summary>
/// Starts the rain when the player enters; ShowTeleportTrigger stops it.
/// </summary>
public class RainTrigger : MonoBehaviour
{
    public GameObject rain;

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player") && rain != null)
            rain.SetActive(true);
    }

    public void StopRain()
    {
        if (rain != null) rain.SetActive(false);
    }
}
