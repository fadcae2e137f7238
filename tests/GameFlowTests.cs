using TMPro;
using Unity.Cinemachine;
using UnityEngine;
using Xunit;

public class GameFlowTests : SceneTest
{
    static GameObject Pickup(string id, float x) => Add<AchievementPickup2D>(Box("Pickup " + id, x, 1f, trigger: true), ("id", id)).gameObject;

    [Fact]
    public void AchievementPickups_CountOncePerId_HideTheirTwins_AndTurnTheCameraToTheNlo()
    {
        Ground();
        GameObject player = Player();
        player.AddComponent<PlayerMovement>();
        new GameObject("Links").AddComponent<PickupLinkManager>();
        var manager = new GameObject("GameManager").AddComponent<GameManager>();
        manager.required = 2;
        manager.pickupText = new GameObject("Items").AddComponent<TextMeshProUGUI>();
        manager.nloGameObject = new GameObject("NLO");
        manager.nloTarget = manager.nloGameObject.transform;
        manager.playerTarget = player.transform;
        var vcamObject = new GameObject("Camera");
        manager.vcam = vcamObject.AddComponent<CinemachineCamera>();
        vcamObject.AddComponent<CinemachineFollow>().TrackerSettings.PositionDamping = new Vector3(1f, 1f, 1f);
        GameObject gem = Pickup("gem", 2f), twin = Pickup("gem", 20f), star = Pickup("star", 4f);

        Host.Run(0.1f);
        Assert.False(manager.nloGameObject.activeSelf);
        Assert.Equal("Items: 0 / 2", manager.pickupText.text);
        Host.Press(KeyCode.D);
        Host.Run(0.5f);
        Assert.False(gem.activeSelf);
        Assert.False(twin.activeSelf);
        Assert.Equal("Items: 1 / 2", manager.pickupText.text);

        Host.Run(0.4f);
        Host.Release(KeyCode.D);
        Assert.False(star.activeSelf);
        Assert.Equal("Items: 2 / 2", manager.pickupText.text);
        Assert.True(manager.nloGameObject.activeSelf);
        CinemachineFollow follow = vcamObject.GetComponent<CinemachineFollow>();
        Assert.Same(manager.nloTarget, manager.vcam.Follow);
        Assert.Equal(8f, follow.TrackerSettings.PositionDamping.x, 3);

        Host.Run(4f);
        Assert.Same(player.transform, manager.vcam.Follow);
        Assert.Equal(5f, follow.TrackerSettings.PositionDamping.x, 3);
        Host.Run(2f);
        Assert.Equal(1f, follow.TrackerSettings.PositionDamping.x, 3);

        GameObject late = Pickup("gem", 30f);
        Host.Frame(0.02f);
        Assert.False(late.activeSelf);
    }
}
