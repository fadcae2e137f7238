using UnityEngine;

/// <summary>
/// Collectible linked by id through PickupLinkManager: collecting one hides every pickup with the same id.
/// </summary>
public class AchievementPickup2D : MonoBehaviour
{
    [SerializeField] private string id;

    private void Start()
    {
        // Registering after the id was collected hides this pickup at once.
        if (PickupLinkManager.Instance != null)
            PickupLinkManager.Instance.RegisterPickup(this, id);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (!other.CompareTag("Player")) return;

        // Counted toward GameManager once per id by the manager.
        if (PickupLinkManager.Instance != null)
            PickupLinkManager.Instance.MarkCollected(id);

        ForceHideImmediate();
    }

    public void ForceHideImmediate()
    {
        gameObject.SetActive(false);
    }
}
