using UnityEngine;
using Xunit;

public class PlayerTests : SceneTest
{
    [Fact]
    public void WallClimb_ClimbsAtClimbSpeedWithoutGravity_AndJumpPushesAway()
    {
        Ground();
        Add<ClimbableWall>(Box("Wall", 1.5f, 5f, 2f, 10f), ("climbSpeed", 3f));
        GameObject player = Player();
        var movement = player.AddComponent<PlayerMovement>();
        var body = player.GetComponent<Rigidbody2D>();
        Host.Run(0.1f);
        Host.Press(KeyCode.Space);
        Host.Run(0.3f);

        Host.Press(KeyCode.S);
        Host.Run(0.1f);
        Assert.True(movement.IsClimbing);
        Assert.Equal(-3f, movement.VerticalVelocity, 3);
        Assert.Equal(0f, body.gravityScale);

        Host.Release(KeyCode.S);
        Host.Press(KeyCode.W);
        Host.Frame(0.02f);
        Assert.Equal(3f, movement.VerticalVelocity, 3);

        Host.Run(0.1f);
        Assert.False(movement.IsClimbing);
        Assert.True(player.transform.position.x < -0.05f);
        Assert.True(movement.VerticalVelocity > 3f);
    }

    [Fact]
    public void Knockback_PushesAwayAndUp_AndTheSidewaysPushLastsWhileControlIsFrozen()
    {
        Ground();
        GameObject player = Player();
        var movement = player.AddComponent<PlayerMovement>();
        Host.Run(0.1f);

        movement.ApplyKnockback(new Vector2(3f, 1f));
        Host.Run(0.1f);
        Assert.Equal(-6f, movement.HorizontalVelocity, 3);
        Assert.True(player.transform.position.x < -0.5f);
        Assert.True(player.transform.position.y > 1.2f);

        Host.Run(0.2f);
        Assert.Equal(0f, movement.HorizontalVelocity);
    }
}
