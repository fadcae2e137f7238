using UnityEngine;
using Xunit;

public class LevelTests : SceneTest
{
    [Fact]
    public void Rain_StartsOnEntry_AndTheTeleportRevealStopsItAndRunsOneSlowMotionWindow()
    {
        GameObject player = Player(0f, 0f);
        player.GetComponent<Rigidbody2D>().gravityScale = 0f;
        var rain = new GameObject("RainTrigger").AddComponent<RainTrigger>();
        rain.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
        rain.rain = Hidden("Rain");
        var reveal = Box("ShowTeleport", 10f, 0f, trigger: true).AddComponent<ShowTeleportTrigger>();
        reveal.rainTrigger = rain;
        reveal.teleportObject = new GameObject("Teleport");

        Host.Run(0.1f);
        Assert.True(rain.rain.activeSelf);
        Assert.False(reveal.teleportObject.activeSelf);

        player.transform.position = new Vector3(10f, 0f);
        Host.Run(0.1f);
        Assert.False(rain.rain.activeSelf);
        Assert.True(reveal.teleportObject.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Host.Run(1f);
        Assert.Equal(0.3f, Time.timeScale);
        Assert.Equal(0.006f, Time.fixedDeltaTime, 5);

        player.transform.position = Vector3.zero;
        Host.Run(0.1f);
        player.transform.position = new Vector3(10f, 0f);
        Host.Run(2f);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(0.02f, Time.fixedDeltaTime);
        Host.Run(1.5f);
        Assert.Equal(1f, Time.timeScale);
    }
}
