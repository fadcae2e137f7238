/*
 * Scene tests for the walking player, mostly PlayerMovement and also PlayerMovementBackup. They
 * cover walk speed and sounds, jumping with coyote time and an optional double jump, crouching
 * with ceiling checks, swapped key layouts, wall climbing and knockback. Sounds are checked as
 * "Sound: name" lines in the captured output. Each test first runs 0.1 s so the body settles onto
 * the ground before input starts.
 */
using UnityEngine;
using Xunit;

public class PlayerTests : SceneTest
{
    /// <summary>
    /// Wires an AudioSource and named clips, so jump, landing and footstep sounds show up by name
    /// in Output.
    /// </summary>
    static PlayerMovement Walker(GameObject player) => Add<PlayerMovement>(player, ("audioSource", player.AddComponent<AudioSource>()),
        ("jumpClip", Clip("jump")), ("landingClip", Clip("land")), ("footstepClips", new[] { Clip("step") }));

    [Fact]
    public void WalkAndJump_MovesAtMoveSpeed_RisesAndLandsWithSounds()
    {
        // The two ground boxes meet at x = 0.5, where the walk crosses a seam. The absence of
        // "Sound: land" shows that crossing it does not count as landing.
        Ground(-9.5f, 20f);
        Ground(10.5f, 20f);
        GameObject player = Player();
        PlayerMovement movement = Walker(player);
        Host.Run(0.1f);
        Hold(KeyCode.D, 0.5f);
        Assert.Equal(5f, movement.HorizontalVelocity, 3);
        // 0.5 s at 5 units per second is 2.5, and the range allows a little less for the first
        // frames.
        Assert.InRange(player.transform.position.x, 2.3f, 2.5f);
        Assert.Contains("Sound: step", Output);
        Assert.DoesNotContain("Sound: land", Output);
        Hold(KeyCode.A, 0.1f);
        Assert.Equal(-5f, movement.HorizontalVelocity, 3);

        Host.Press(KeyCode.W);
        Host.Run(0.3f);
        Assert.False(movement.IsGrounded);
        Assert.True(player.transform.position.y > 2f);
        Assert.Contains("Sound: jump", Output);
        Host.Run(1.5f);
        Assert.True(movement.IsGrounded);
        // After the jump, the player comes back to rest at y = 1, standing on the ground top at 0.
        Assert.Equal(1f, player.transform.position.y, 2);
        Assert.Contains("Sound: land", Output);
    }

    [Theory]
    [InlineData(0.04f, true)]
    [InlineData(0.3f, false)]
    public void CoyoteTime_AllowsAJumpJustAfterWalkingOffAnEdge_ButNotLater(float delay, bool jumps)
    {
        // The ground spans x -2 to 2 and the player starts at x = 1. D is released on the first
        // frame it is airborne, so delay counts from leaving the edge.
        Ground(0f, 4f);
        GameObject player = Player(1f);
        PlayerMovement movement = Walker(player);
        Host.Run(0.1f);
        Host.Press(KeyCode.D);
        while (movement.IsGrounded) Host.Frame(0.02f);
        Host.Release(KeyCode.D);
        Host.Run(delay);
        Host.Press(KeyCode.W);
        Host.Run(0.04f);
        // A jump pressed 0.04 s after leaving the ground still rises, while one pressed after 0.3
        // s does not.
        Assert.Equal(jumps, movement.VerticalVelocity > 0f);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void DoubleJump_GivesOneExtraJumpInTheAir_OnlyWhenEnabled(bool enabled)
    {
        Ground();
        PlayerMovement movement = Walker(Player());
        movement.EnableDoubleJump(enabled);
        Host.Run(0.1f);
        Host.Press(KeyCode.W);
        Host.Run(0.3f);
        Host.Press(KeyCode.W);
        Host.Run(0.04f);
        // A second W 0.3 s into the jump raises the vertical velocity above 6 only when double
        // jump is enabled.
        Assert.Equal(enabled, movement.VerticalVelocity > 6f);
        // Space is another jump key. It gives no further boost after the second jump, or after the
        // first when double jump is off.
        Host.Press(KeyCode.Space);
        Host.Run(0.1f);
        Assert.True(movement.VerticalVelocity < 6f);
    }

    [Fact]
    public void Crouch_ShrinksTheColliderOnTheFeet_SlowsAndBlocksJumps_AndStaysUnderACeiling()
    {
        Ground();
        GameObject player = Player();
        PlayerMovement movement = Walker(player);
        var box = player.GetComponent<BoxCollider2D>();
        Host.Run(0.1f);
        Host.Press(KeyCode.S);
        Hold(KeyCode.D, 0.2f);
        Assert.True(movement.IsCrouching);
        // The crouched box is half height with offset -0.5. Its bottom stays at the feet, at y =
        // 0, while the top drops to y = 1.
        Assert.Equal(1f, box.size.y);
        Assert.Equal(-0.5f, box.offset.y);
        // Crouch halves the 5 units-per-second walk to 2.5, and W while crouched neither jumps nor
        // plays the jump sound.
        Assert.Equal(2.5f, movement.HorizontalVelocity, 3);
        Hold(KeyCode.W, 0.2f);
        Assert.True(movement.IsGrounded);
        Assert.DoesNotContain("Sound: jump", Output);

        // The ceiling spans y 2 to 3, over the standing head height of 2, so releasing S keeps the
        // crouch until it is destroyed.
        GameObject ceiling = Box("Ceiling", player.transform.position.x, 2.5f);
        Host.Release(KeyCode.S);
        Host.Run(0.1f);
        Assert.True(movement.IsCrouching);
        Object.Destroy(ceiling);
        Host.Run(0.1f);
        Assert.False(movement.IsCrouching);
        Assert.Equal(2f, box.size.y);
        Assert.Equal(0f, box.offset.y);
    }

    [Fact]
    public void ControlLayouts_SwappedTradesKeys_TemporaryNormalLastsRealSeconds_ClimbKeysStay()
    {
        Ground();
        GameObject player = Player();
        var mode = Add<PlayerControlMode>(player, ("defaultBaseLayout", PlayerControlMode.ControlLayout.Swapped));
        PlayerMovement movement = Walker(player);
        Host.Run(0.1f);
        // In the Swapped layout, A walks right, W crouches and S jumps.
        Hold(KeyCode.A, 0.1f);
        Assert.Equal(5f, movement.HorizontalVelocity, 3);
        Hold(KeyCode.W, 0.1f);
        Assert.True(movement.IsCrouching);
        Host.Run(0.1f);
        Hold(KeyCode.S, 0.1f);
        Assert.False(movement.IsGrounded);
        Host.Run(1.5f);

        // ApplyTemporaryNormal restores the usual keys while time runs at half speed. After the
        // later runs, A walks right again, so the Swapped layout is back.
        Time.timeScale = 0.5f;
        mode.ApplyTemporaryNormal(0.5f);
        Hold(KeyCode.A, 0.2f);
        Assert.Equal(-5f, movement.HorizontalVelocity, 3);
        Host.Run(0.3f);
        Hold(KeyCode.A, 0.1f);
        Assert.Equal(5f, movement.HorizontalVelocity, 3);

        Host.Press(KeyCode.W);
        // W still reads as +1 vertical input while the layout is swapped.
        Assert.Equal(1f, mode.GetVerticalInputRaw());
    }

    [Fact]
    public void OlderMovement_WalksJumpsDoubleJumps_AndStaysCrouchedUnderAnObstacleTag()
    {
        Ground(-19.5f, 40f);
        Ground(20.5f, 40f);
        GameObject player = Player();
        player.GetComponent<Rigidbody2D>().gravityScale = 2f;
        var movement = player.AddComponent<PlayerMovementBackup>();
        movement.EnableDoubleJump(true);
        Host.Run(0.1f);
        Hold(KeyCode.D, 0.1f);
        Assert.Equal(5f, movement.HorizontalVelocity, 3);
        Host.Press(KeyCode.W);
        Host.Run(0.3f);
        Assert.False(movement.IsGrounded);
        // With gravityScale 2, the vertical velocity 0.3 s after the jump falls between 1 and 2.
        Assert.InRange(movement.VerticalVelocity, 1f, 2f);
        Host.Press(KeyCode.W);
        Host.Run(0.04f);
        Assert.True(movement.VerticalVelocity > 6f);
        Host.Run(2f);

        Host.Press(KeyCode.S);
        Host.Run(0.1f);
        Host.Press(KeyCode.D);
        // Each of 20 frames is checked, so the crouch holds while moving, not just at the end.
        for (int frame = 0; frame < 20; frame++)
        {
            Host.Frame(0.02f);
            Assert.True(movement.IsCrouching);
        }
        Host.Release(KeyCode.D);
        Assert.Equal(2f, player.GetComponent<Rigidbody2D>().gravityScale);
        // A thin plank tagged Ground spans y 1.2 to 1.4 over the crouched player and keeps the
        // crouch after S is released.
        Box("Plank", player.transform.position.x, 1.3f, 1f, 0.2f, tag: "Ground");
        Host.Release(KeyCode.S);
        Host.Run(0.1f);
        Assert.True(movement.IsCrouching);
    }

    [Fact]
    public void WallClimb_ClimbsAtClimbSpeedWithoutGravity_AndJumpPushesAway()
    {
        Ground();
        // The wall spans x 0.5 to 2.5, so it touches the right side of the player standing at x =
        // 0.
        Add<ClimbableWall>(Box("Wall", 1.5f, 5f, 2f, 10f), ("climbSpeed", 3f));
        GameObject player = Player();
        var movement = player.AddComponent<PlayerMovement>();
        movement.EnableDoubleJump(true);
        var body = player.GetComponent<Rigidbody2D>();
        body.gravityScale = 2f;
        Host.Run(0.1f);
        Host.Press(KeyCode.Space);
        Host.Run(0.3f);

        Host.Press(KeyCode.S);
        Host.Run(0.1f);
        // Pressing S in the air against the wall starts climbing at -climbSpeed, with gravityScale
        // set to 0.
        Assert.True(movement.IsClimbing);
        Assert.Equal(-3f, movement.VerticalVelocity, 3);
        Assert.Equal(0f, body.gravityScale);

        Host.Release(KeyCode.S);
        Host.Press(KeyCode.W);
        Host.Frame(0.02f);
        Assert.Equal(3f, movement.VerticalVelocity, 3);

        // Within 0.1 s of holding W, the player has left the wall, moving left and rising faster
        // than climbSpeed, with gravityScale back to 2.
        Host.Run(0.1f);
        Assert.False(movement.IsClimbing);
        Assert.True(player.transform.position.x < -0.3f);
        Assert.True(movement.VerticalVelocity > 3f);
        Assert.Equal(2f, body.gravityScale);
        Host.Release(KeyCode.W);
        Host.Run(0.3f);
        // An air jump is still available after leaving the wall.
        Host.Press(KeyCode.Space);
        Host.Run(0.04f);
        Assert.True(movement.VerticalVelocity > 6f);
    }

    [Fact]
    public void Knockback_PushesAwayAndUp_AndTheSidewaysPushLastsWhileControlIsFrozen()
    {
        Ground();
        GameObject player = Player();
        var movement = player.AddComponent<PlayerMovement>();
        Host.Run(0.1f);

        // The push goes left at 6 units per second, opposite the given vector's x, and lifts the
        // player above y = 1.2.
        movement.ApplyKnockback(new Vector2(3f, 1f));
        Host.Run(0.1f);
        Assert.Equal(-6f, movement.HorizontalVelocity, 3);
        Assert.True(player.transform.position.x < -0.5f);
        Assert.True(player.transform.position.y > 1.2f);

        // By 0.3 s with no input held, the horizontal velocity is exactly 0.
        Host.Run(0.2f);
        Assert.Equal(0f, movement.HorizontalVelocity);
    }
}
