/*
 * Drives the level scripts through the test host: tests place a player and the trigger boxes or
 * objects under test, move the player in and out by setting its transform, advance time with
 * Host.Frame and Host.Run, and check what became active, Time.timeScale and Time.fixedDeltaTime,
 * positions, velocities and the sound lines counted in Output. Floating zeroes a player's
 * gravityScale so that it stays where placed, and Rope builds a pivot at (0, 5) with its end 3
 * below.
 */
using UnityEngine;
using Xunit;

public class LevelTests : SceneTest
{
    [Fact]
    public void Rain_StartsOnEntry_AndTheTeleportRevealStopsItAndRunsOneSlowMotionWindow()
    {
        // With gravity off, the player stays at the origin inside the rain trigger's default
        // 1-by-1 box, so rain is expected to show.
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

        // Moving onto the reveal box at x 10 stops the rain and shows the teleport, with time
        // still at 1 after 0.1 s.
        player.transform.position = new Vector3(10f, 0f);
        Host.Run(0.1f);
        Assert.False(rain.rain.activeSelf);
        Assert.True(reveal.teleportObject.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        // A second later the slow-motion window is on: timeScale is 0.3 and fixedDeltaTime is
        // 0.006, which is 0.02 × 0.3.
        Host.Run(1f);
        Assert.Equal(0.3f, Time.timeScale);
        Assert.Equal(0.006f, Time.fixedDeltaTime, 5);

        // The player steps out and back in, then 2 s pass, and time and the 0.02 step are
        // restored. Another 1.5 s still at 1 shows that re-entry did not start a second window.
        player.transform.position = Vector3.zero;
        Host.Run(0.1f);
        player.transform.position = new Vector3(10f, 0f);
        Host.Run(2f);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(0.02f, Time.fixedDeltaTime);
        Host.Run(1.5f);
        Assert.Equal(1f, Time.timeScale);
    }

    static GameObject Floating(float x, float y)
    {
        GameObject player = Player(x, y);
        player.GetComponent<Rigidbody2D>().gravityScale = 0f;
        return player;
    }

    [Fact]
    public void Lightning_FlashesThundersAndHides_ThenSlowsTimeForRealSeconds_OnlyOnce()
    {
        GameObject player = Floating(0f, 0f);
        var lightning = Box("Lightning", 0f, 0f, trigger: true).AddComponent<LightningTrigger>();
        lightning.boltLine = new GameObject("Bolt").AddComponent<LineRenderer>();
        lightning.flashLight = new GameObject("Flash").AddComponent<UnityEngine.Rendering.Universal.Light2D>();
        lightning.thunderSound = lightning.gameObject.AddComponent<AudioSource>();
        lightning.thunderSound.clip = Clip("thunder");
        lightning.objectToHide = new GameObject("Tree");

        // One frame inside shows the bolt and flash and hides the tree. Both are off by 0.22 s,
        // and time is slowed by 1.02 s.
        Host.Frame(0.02f);
        Assert.True(lightning.boltLine.enabled);
        Assert.True(lightning.flashLight.enabled);
        Assert.False(lightning.objectToHide.activeSelf);
        Host.Run(0.2f);
        Assert.False(lightning.boltLine.enabled);
        Assert.False(lightning.flashLight.enabled);
        Host.Run(0.8f);
        Assert.Equal(0.3f, Time.timeScale);
        Assert.Equal(0.006f, Time.fixedDeltaTime, 5);

        // After leaving, returning and waiting 1.9 s, normal time is back and thunder has played
        // once, so re-entry did not fire the zone again.
        player.transform.position = new Vector3(5f, 0f);
        Host.Run(0.1f);
        player.transform.position = Vector3.zero;
        Host.Run(1.9f);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(0.02f, Time.fixedDeltaTime);
        Assert.Equal(1, Count("Sound: thunder"));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void SlowMotion_LeavesAPausedGameFrozen_AndStartsOnceItRunsAgain(bool lightning)
    {
        Floating(0f, 0f);
        GameObject zone = Box("Zone", 0f, 0f, trigger: true);
        if (lightning) zone.AddComponent<LightningTrigger>();
        else zone.AddComponent<ShowTeleportTrigger>();
        var manager = new GameObject("GameManager").AddComponent<GameManager>();
        Host.Frame(0.02f);
        // The game is paused on the first frame, before slow motion begins, and 1.5 s paused must
        // leave timeScale at 0. On resume the next frame sets 0.3, so the window starts once the
        // game runs again.
        manager.PauseGame();
        Host.Run(1.5f);
        Assert.Equal(0f, Time.timeScale);
        manager.ResumeGame();
        Host.Frame(0.02f);
        Assert.Equal(0.3f, Time.timeScale);

        // Paused again for 2.5 s, time stays at 0 while the window ends, and fixedDeltaTime
        // returns to 0.02 without the pause being lifted.
        manager.PauseGame();
        Host.Run(2.5f);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(0.02f, Time.fixedDeltaTime);
    }

    static Rope Rope(GameObject end)
    {
        var pivot = new GameObject("Pivot");
        // The end is parented first and only then given local (0, -3), so it sits at world (0, 2),
        // 3 below the pivot.
        pivot.transform.position = new Vector3(0f, 5f);
        end.transform.SetParent(pivot.transform);
        end.transform.localPosition = new Vector3(0f, -3f);
        return Add<Rope>(pivot, ("ropeEndPoint", end.transform), ("playerLayer", (LayerMask)LayerMask.GetMask("Player")));
    }

    [Fact]
    public void Rope_GrabsAPlayerAtItsEnd_APumpsTheSwingWithinTheMaxAngle_SpaceLetsGoWithTheEndsVelocity()
    {
        GameObject player = Floating(10f, 2f);
        var body = player.GetComponent<Rigidbody2D>();
        var end = new GameObject("End");
        Rope(end);
        // The player waits for 1 s at x 10, away from the rope. It then gets gravity 2 and is
        // moved onto the end at (0, 2), and the grab is expected to set gravityScale to 0.
        Host.Run(1f);
        body.gravityScale = 2f;
        player.transform.position = new Vector3(0f, 2f);
        Host.Run(0.1f);
        Assert.Equal(0f, body.gravityScale);

        Hold(KeyCode.A, 0.5f);
        Assert.True(end.transform.position.x < -1f);
        Assert.Equal(end.transform.position.x, player.transform.position.x, 3);
        Hold(KeyCode.D, 1f);
        // After 1 s of D, the end stays between x 0 and 3·sin 60° ≈ 2.598: a 3-unit rope held
        // within a 60° swing.
        Assert.InRange(end.transform.position.x, 0f, 3f * Mathf.Sin(60f * Mathf.Deg2Rad) + 0.001f);

        // The end's displacement over one 0.02 s frame gives its velocity. Space is then pressed
        // in a 0.0001 s frame, so the end barely moves; the released body should carry that
        // velocity, with gravity back at 2.
        Vector3 before = end.transform.position;
        Host.Frame(0.02f);
        Vector2 expected = (end.transform.position - before) / 0.02f;
        Host.Press(KeyCode.Space);
        Host.Frame(0.0001f);
        Assert.Equal(2f, body.gravityScale);
        Assert.Equal(expected.x, body.linearVelocity.x, 3);
        Assert.Equal(expected.y, body.linearVelocity.y, 3);
    }

    [Fact]
    public void Rope_RefusesARegrabWithinItsCooldown()
    {
        GameObject player = Floating(10f, 2f);
        var end = new GameObject("End");
        Rope(end);
        Host.Run(1.1f);
        player.GetComponent<Rigidbody2D>().gravityScale = 1f;
        player.transform.position = end.transform.position;
        Host.Frame(0.02f);
        Host.Press(KeyCode.W);
        Host.Frame(0.02f);
        Host.Run(0.1f);
        // Timed from the W frame, the player is put back on the end at 0.12 s and is still falling
        // at 0.62 s, so that regrab was refused. Placed again at 1.12 s, it is grabbed.
        player.transform.position = end.transform.position;
        Host.Run(0.5f);
        Assert.True(player.GetComponent<Rigidbody2D>().gravityScale > 0f);
        Host.Run(0.5f);
        player.transform.position = end.transform.position;
        Host.Frame(0.02f);
        Assert.Equal(0f, player.GetComponent<Rigidbody2D>().gravityScale);
    }

    [Fact]
    public void Rope2_HoldsTheBodyKinematic_LaunchesWithAClampedSpeed_AndEasesBackWhenEmpty()
    {
        GameObject player = Player(0f, 2f);
        var body = player.GetComponent<Rigidbody2D>();
        var rope = new GameObject("Rope2");
        rope.transform.position = new Vector3(0f, 5f);
        var swing = rope.AddComponent<Rope2>();
        swing.playerLayer = LayerMask.GetMask("Player");
        // Within 0.12 s the player at (0, 2), where the end of the rope at (0, 5) rests, is held
        // with a kinematic body. Space with no sideways input then lets go straight up at 4.
        Host.Run(0.12f);
        Assert.True(body.isKinematic);

        Host.Press(KeyCode.Space);
        Host.Frame(0.02f);
        Assert.False(body.isKinematic);
        Assert.Equal(0f, body.linearVelocity.x, 3);
        Assert.Equal(4f, body.linearVelocity.y, 3);

        Host.Run(0.3f);
        player.transform.position = new Vector3(0f, 2f);
        body.gravityScale = 0f;
        swing.minJumpForce = 0.5f;
        swing.maxJumpForce = 1f;
        Hold(KeyCode.D, 0.5f);
        Transform end = swing.ropeEnd;
        Assert.True(end.position.x > 0.2f);
        Host.Press(KeyCode.W);
        Host.Frame(0.02f);
        // Removing an upward 0.5 (minJumpForce) from the launch leaves a part of length 1, which
        // is maxJumpForce.
        Assert.Equal(1f, (body.linearVelocity - new Vector2(0f, 0.5f)).magnitude, 3);

        // Once the player is moved far away, 1 s eases the end back to its rest at local (0, -3).
        player.transform.position = new Vector3(20f, 0f);
        Host.Run(1f);
        Assert.Equal(0f, end.localPosition.x, 2);
        Assert.Equal(-3f, end.localPosition.y, 2);
    }

    [Fact]
    public void RopeSwing_MovesUpAndBackAlongASineHump_ThenStops()
    {
        var swing = new GameObject("Swing").AddComponent<RopeSwing>();
        swing.transform.position = new Vector3(1f, 2f);
        Host.Frame(0.02f);
        // Once started, the swing rises 2.5 above its start of y 2 by the 1 s mark and is back at
        // 2 by 2.1 s. It stays there, and x never changes.
        swing.StartSwing();
        Host.Run(1f);
        Assert.Equal(4.5f, swing.transform.position.y, 2);
        Host.Run(1.1f);
        Assert.Equal(2f, swing.transform.position.y, 3);
        Host.Run(0.5f);
        Assert.Equal(2f, swing.transform.position.y, 3);
        Assert.Equal(1f, swing.transform.position.x);
    }

    [Fact]
    public void BreakableBranch_PlaysItsSoundOnce_AndIsRemovedATenthOfASecondLater()
    {
        GameObject branch = Box("Branch", 0f, -0.5f, 4f, 1f);
        branch.AddComponent<AudioSource>().clip = Clip("crack");
        branch.AddComponent<BreakableBranch>();
        GameObject player = Player(0f, 1f);
        // The crack is heard once within 0.06 s while the branch remains. The branch is gone 0.1 s
        // later, with no second crack.
        Host.Run(0.06f);
        Assert.Equal(1, Count("Sound: crack"));
        Assert.True(branch != null);
        Host.Run(0.1f);
        Assert.True(branch == null);
        Assert.Equal(1, Count("Sound: crack"));
    }

    [Fact]
    public void Ventilator_PushesBodiesUpWeakerWithHeight_AndThrottlesItsSound()
    {
        var fan = Add<Ventilator2D>(new GameObject("Fan"), ("ventilatorPower", 40f), ("effectHeight", 4f), ("ventilatorClip", Clip("whirr")));
        Host.Frame(0.02f);
        Assert.Equal(4f, fan.GetComponent<BoxCollider2D>().size.y);
        var body = Box("Crate", 0f, 0f, 0.5f, 0.5f).AddComponent<Rigidbody2D>();
        Host.Frame(0.02f);
        float before = body.linearVelocity.y;
        Host.Frame(0.02f);
        // For a body of unit mass, the change per 0.02 s frame is (push − 9.81) × 0.02. The push
        // is 40 at y 0, 40 × 0.875 at y 1 and 40 × 0.625 at y 3, an eighth less per unit of
        // height.
        Assert.Equal((40f - 9.81f) * 0.02f, body.linearVelocity.y - before, 2);
        body.transform.position = new Vector3(0f, 1f);
        before = body.linearVelocity.y;
        Host.Frame(0.02f);
        Assert.Equal((40f * 0.875f - 9.81f) * 0.02f, body.linearVelocity.y - before, 2);
        body.transform.position = new Vector3(0f, 3f);
        before = body.linearVelocity.y;
        Host.Frame(0.02f);
        Assert.Equal((40f * 0.625f - 9.81f) * 0.02f, body.linearVelocity.y - before, 2);
        Assert.InRange(fan.GetComponent<AudioSource>().pitch, 0.9f, 1.1f);

        // About a third of a second with the crate in the stream plays whirr only twice.
        Host.Run(0.24f);
        Assert.Equal(2, Count("Sound: whirr"));
    }

    [Fact]
    public void Mushroom_BobsAndPulses_ThenHidesSpawnsItsEffectPlaysAndGoesAfterTheClip()
    {
        // The effect template is hidden, so it is not counted as a live ParticleSystem; the single
        // one found later is what the pickup spawned.
        GameObject effect = Hidden("Sparkles");
        var effectSystem = effect.AddComponent<ParticleSystem>();
        GameObject mushroom = Box("Mushroom", 0f, 0f, trigger: true);
        var sprite = mushroom.AddComponent<SpriteRenderer>();
        Add<MushroomPowerUp>(mushroom, ("pickupSound", Clip("yum", 0.5f)), ("pickupEffect", effectSystem));
        Host.Run(0.5f);
        Assert.NotEqual(0f, mushroom.transform.position.y);
        Assert.NotEqual(1f, mushroom.transform.localScale.x);

        Floating(0f, 0f);
        Host.Frame(0.02f);
        Assert.False(sprite.enabled);
        Assert.False(mushroom.GetComponent<BoxCollider2D>().enabled);
        Assert.Single(Object.FindObjectsByType<ParticleSystem>(FindObjectsSortMode.None));
        Assert.Equal(1, Count("Sound: yum"));
        // The clip is 0.5 s long. The mushroom is still there 0.48 s after the touch and gone by
        // 0.54 s.
        Host.Run(0.46f);
        Assert.True(mushroom != null);
        Host.Run(0.06f);
        Assert.True(mushroom == null);
        Assert.Equal(1, Count("Sound: yum"));
    }

    [Fact]
    public void Glow_SweepsTheSpriteAlphaBetweenMinAndMax()
    {
        var sprite = new GameObject("Glow").AddComponent<SpriteRenderer>();
        sprite.gameObject.AddComponent<GlowEffect>();
        float low = 1f, high = 0f;
        // Sixty 0.02 s frames cover 1.2 s, and the lowest and highest alpha seen in that time are
        // expected at 0.3 and 0.8.
        for (int frame = 0; frame < 60; frame++)
        {
            Host.Frame(0.02f);
            low = Mathf.Min(low, sprite.color.a);
            high = Mathf.Max(high, sprite.color.a);
        }
        Assert.Equal(0.3f, low, 2);
        Assert.Equal(0.8f, high, 2);
    }

    [Theory]
    [InlineData(true, 1)]
    [InlineData(false, 2)]
    public void PlayerVoice_PlaysOnEntry_OnceWhenPlayOnlyOnce_AndGoesAfterTheClip(bool once, int plays)
    {
        GameObject player = Floating(0f, 0f);
        GameObject voice = Box("Voice", 0f, 0f);
        voice.AddComponent<AudioSource>().clip = Clip("hey", 1f);
        Add<PlayerVoiceTrigger>(voice, ("playOnlyOnce", once));
        Host.Run(0.1f);
        player.transform.position = new Vector3(5f, 0f);
        Host.Run(0.1f);
        player.transform.position = Vector3.zero;
        Host.Run(0.1f);
        Assert.Equal(plays, Count("Sound: hey"));
        // In both cases the box is still there at 1.0 s and gone by 1.1 s. Removal therefore
        // follows the first play's 1 s clip, not the end of the replay at about 0.2 s.
        Host.Run(0.7f);
        Assert.True(voice != null);
        Host.Run(0.1f);
        Assert.True(voice == null);
    }

    [Fact]
    public void DropdownSample_WritesTheSelection_OrAnErrorWhileThePlaceholderShows()
    {
        var sample = new GameObject("Sample").AddComponent<DropdownSample>();
        var text = sample.gameObject.AddComponent<TMPro.TextMeshProUGUI>();
        var plain = new GameObject("A").AddComponent<TMPro.TMP_Dropdown>();
        var placeholder = new GameObject("B").AddComponent<TMPro.TMP_Dropdown>();
        Host.Set(sample, "text", text);
        Host.Set(sample, "dropdownWithoutPlaceholder", plain);
        Host.Set(sample, "dropdownWithPlaceholder", placeholder);
        var button = sample.gameObject.AddComponent<UnityEngine.UI.Button>();
        button.onClick.AddListener(sample.OnButtonClick);
        // A placeholder value of -1 means no selection, which writes the error.
        placeholder.value = -1;
        button.onClick.Invoke();
        Assert.Equal("Error: Please make a selection", text.text);
        plain.value = 2;
        placeholder.value = 0;
        button.onClick.Invoke();
        Assert.Equal("Selected values:\n2 - 0", text.text);
    }
}
