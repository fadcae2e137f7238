/*
 * Per-object teleport lock: for some unscaled seconds after a teleport, the object may enter any
 * teleporter but the receiver, or none if no receiver was given.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class Teleportable2D : MonoBehaviour
{
    private float _lockUntilTime;
    private Teleporter2D _lockedReceiver = null;

    public bool CanEnterTeleporter(Teleporter2D entering)
    {
        if (Time.unscaledTime < _lockUntilTime)
        {
            if (_lockedReceiver == null) return false;
            if (entering == _lockedReceiver) return false;
        }
        return true;
    }

    public void LockAfterTeleport(Teleporter2D source, Teleporter2D receiver, float seconds)
    {
        _lockedReceiver = receiver;
        // Negative seconds clamp to zero; e.g. 0.25 at unscaled time 10 locks until 10.25.
        _lockUntilTime = Time.unscaledTime + Mathf.Max(0f, seconds);
    }
}
