using UnityEngine;

/// <summary>
/// Marks a wall the player can climb; PlayerMovement reads the climb speed while touching it from the side.
/// </summary>
public class ClimbableWall : MonoBehaviour
{
    [SerializeField] private float climbSpeed = 3f;

    public float ClimbSpeed => climbSpeed;
}
