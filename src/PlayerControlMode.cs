/*
 * Maps the A, D, W, S and Space keys to movement, jump and crouch according to a layout. Normal is
 * the usual mapping; Swapped reverses A and D and exchanges the jump and crouch roles of W and S,
 * while Space jumps in both. Every input query goes through GetEffectiveLayout, which returns
 * Normal while a temporary override is running on unscaled time and the base layout otherwise.
 * Vertical climbing input reads W and S the same way in every layout.
 */
using UnityEngine;

/// <summary>
/// Swaps movement keys, with a temporary override back to normal controls.
/// </summary>
[DisallowMultipleComponent]
public class PlayerControlMode : MonoBehaviour
{
    public enum ControlLayout
    {
        Normal,
        Swapped
    }

    [Header("Defaults")]
    [SerializeField] private ControlLayout defaultBaseLayout = ControlLayout.Normal;

    private ControlLayout _baseLayout;
    private float _overrideNormalUntil;

    private void Awake()
    {
        _baseLayout = defaultBaseLayout;
        _overrideNormalUntil = 0f;
    }

    public void SetBaseLayout(ControlLayout layout)
    {
        _baseLayout = layout;
    }

    /// <summary>Restores normal (non-swapped) controls for a number of real-time seconds.</summary>
    public void ApplyTemporaryNormal(float seconds)
    {
        // Keeps the later of the current and the new end time, so a shorter call never cuts a
        // running override short: with 3 s left, ApplyTemporaryNormal(1) still leaves 3 s.
        // Negative seconds count as 0.
        _overrideNormalUntil = Mathf.Max(_overrideNormalUntil, Time.unscaledTime + Mathf.Max(0f, seconds));
    }

    public ControlLayout GetEffectiveLayout()
    {
        if (Time.unscaledTime < _overrideNormalUntil)
            return ControlLayout.Normal;
        return _baseLayout;
    }

    /// <summary>Raw horizontal axis: -1 left, 1 right (rigidbody multiplies by speed).</summary>
    public float GetHorizontalInputRaw()
    {
        ControlLayout layout = GetEffectiveLayout();
        bool left = Input.GetKey(KeyCode.A);
        bool right = Input.GetKey(KeyCode.D);

        if (layout == ControlLayout.Normal)
        {
            // Holding both keys, or neither, gives 0.
            if (left && !right) return -1f;
            if (right && !left) return 1f;
            return 0f;
        }

        // A = right, D = left
        if (left && !right) return 1f;
        if (right && !left) return -1f;
        return 0f;
    }

    public bool GetJumpPressed()
    {
        if (GetEffectiveLayout() == ControlLayout.Normal)
            return Input.GetKeyDown(KeyCode.W) || Input.GetKeyDown(KeyCode.Space);
        return Input.GetKeyDown(KeyCode.S) || Input.GetKeyDown(KeyCode.Space);
    }

    public bool GetCrouchHeld()
    {
        if (GetEffectiveLayout() == ControlLayout.Normal)
            return Input.GetKey(KeyCode.S);
        return Input.GetKey(KeyCode.W);
    }

    public float GetVerticalInputRaw()
    {
        bool up = Input.GetKey(KeyCode.W);
        bool down = Input.GetKey(KeyCode.S);
        if (up && !down) return 1f;
        if (down && !up) return -1f;
        return 0f;
    }
}
