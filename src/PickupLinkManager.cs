/*
 * Keeps one shared registry of pickups grouped by id, plus the set of ids already collected.
 * Pickups register under an id. Marking an id collected counts it once with GameManager and hides
 * every pickup registered under that id. A pickup that registers after its id was collected is
 * hidden at once. A second instance destroys its own game object.
 */
using System.Collections.Generic;
using UnityEngine;

public class PickupLinkManager : MonoBehaviour
{
    public static PickupLinkManager Instance { get; private set; }

    private Dictionary<string, List<AchievementPickup2D>> pickupsByID = new();
    private HashSet<string> collected = new();

    void Awake()
    {
        if (Instance == null)
            Instance = this;
        else
            Destroy(gameObject);
    }

    public void RegisterPickup(AchievementPickup2D pickup, string id)
    {
        if (string.IsNullOrEmpty(id))
            return;

        if (!pickupsByID.ContainsKey(id))
            pickupsByID[id] = new List<AchievementPickup2D>();

        if (!pickupsByID[id].Contains(pickup))
            pickupsByID[id].Add(pickup);

        if (collected.Contains(id))
            pickup.ForceHideImmediate();
    }

    public bool IsCollected(string id)
    {
        return collected.Contains(id);
    }

    public void MarkCollected(string id)
    {
        // Empty ids and repeated ids return before anything is counted, so
        // GameManager.RegisterPickup runs at most once per id.
        if (string.IsNullOrEmpty(id) || collected.Contains(id))
            return;

        collected.Add(id);

        if (GameManager.Instance != null)
            GameManager.Instance.RegisterPickup();

        if (!pickupsByID.ContainsKey(id))
            return;

        foreach (AchievementPickup2D pickup in pickupsByID[id])
        {
            if (pickup != null)
                pickup.ForceHideImmediate();
        }
    }
}
