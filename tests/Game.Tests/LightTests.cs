/*
 * Checks day and night in the LightScene room: tapping the sun brings night with its ambience and
 * darker tints, taps during a change are ignored, a fadable lamp fades after a delay and follows
 * the latest toggle, and LightManager brightens the night tint near a light and by less farther
 * away.
 */
using UnityEngine;
using Xunit;

public class LightTests {
    static void BuildLights() {
        DragTests.BuildRoom(LightScene.Build);
    }

    static Color ColorOf(string name) {
        return GameObject.Find(name).GetComponent<SpriteRenderer>().color;
    }

    [Fact]
    public void TapOnTheSunBringsTheNightItsAmbienceAndDarkerSprites() {
        BuildLights();
        // At the start the day ambience plays and the lamp is untinted.
        Assert.Equal(new[] { "ParkDay" }, ToggleTests.Playing("Ambience"));
        Assert.Equal(Color.white, ColorOf("Lamp"));

        ToggleTests.Tap("SunAndMoon");
        // Three seconds let the change to night finish before the checks.
        Host.RunFor(3f);

        Assert.True(GameObject.Find("SunAndMoon").GetComponent<ToggleSun>().hasBeenToggled);
        Assert.Equal(new[] { "ParkNight" }, ToggleTests.Playing("Ambience"));
        Assert.Equal(1f, GameObject.Find("Ambience").GetComponentInChildren<AudioSource>().volume, 3);
        Assert.True(ColorOf("Lamp").r < 0.9f);
        Assert.Equal(LightManager.Instance.nightTint, ColorOf("Background"));
        // At night the moon body ends at y 5.5.
        Assert.Equal(5.5f, GameObject.Find("MoonBody").transform.position.y, 3);
        Assert.Null(Host.LastException);
    }

    [Fact]
    public void SunIgnoresTapsWhileItChanges() {
        BuildLights();
        ToggleSun sun = GameObject.Find("SunAndMoon").GetComponent<ToggleSun>();
        ToggleTests.Tap("SunAndMoon");
        Assert.True(sun.GetComponent<Sun>().IsBusyToggling());
        // This tap comes while the sun is still busy and is ignored, so after 3 s the sun has
        // toggled once only.
        ToggleTests.Tap("SunAndMoon");
        Host.RunFor(3f);
        Assert.True(sun.hasBeenToggled);
        Assert.False(sun.GetComponent<Sun>().IsBusyToggling());

        // A tap after the change ends toggles back to day and its ambience.
        ToggleTests.Tap("SunAndMoon");
        Host.RunFor(3f);
        Assert.False(sun.hasBeenToggled);
        Assert.Equal(new[] { "ParkDay" }, ToggleTests.Playing("Ambience"));
    }

    [Fact]
    public void FadableLampFadesAfterItsDelayAndFollowsTheLatestToggle() {
        BuildLights();
        // Off at first: the lamp waits 0.2 s, then fades to 8 over 0.5 s.
        FadableLightSource lamp = GameObject.Find("Lamp").GetComponent<FadableLightSource>();
        lamp.toggleLight();
        // At 0.15 s the 0.2 s delay has not ended, so brightness is still 0.
        Host.RunFor(0.15f);
        Assert.Equal(0f, lamp.currentBrightness);
        // At 0.45 s the fade is 0.25 s into its 0.5 s, about half of 8, so between 3 and 5.
        Host.RunFor(0.3f);
        Assert.InRange(lamp.currentBrightness, 3f, 5f);
        // At 0.85 s the fade ended at 0.7 s, so brightness is the full 8.
        Host.RunFor(0.4f);
        Assert.Equal(8f, lamp.currentBrightness);

        // Toggled back before the off delay ends, the lamp stays on.
        lamp.toggleLight();
        lamp.toggleLight();
        Host.RunFor(1f);
        Assert.Equal(8f, lamp.currentBrightness);

        // Off from half way takes half the fade time.
        lamp.toggleLight();
        Host.RunFor(0.45f);
        lamp.toggleLight();
        lamp.toggleLight();
        float halfWay = lamp.currentBrightness;
        // The fade part of the wait scales 0.5 s by halfWay / 8; for halfWay 4 the total is 0.05 +
        // 0.25 + 0.05 = 0.35 s.
        Host.RunFor(0.05f + 0.5f * halfWay / 8f + 0.05f);
        Assert.Equal(0f, lamp.currentBrightness);
    }

    [Fact]
    public void LightsBrightenTheTintNearThemButNotFarOrOnTheBackground() {
        BuildLights();
        // Full night, so the night tint applies everywhere and any light's effect can be seen.
        LightManager.Instance.SetNightAmount(1f);
        Vector3 candle = GameObject.Find("Candle").transform.position;

        Color near = LightManager.Instance.getTintForSprite(candle + new Vector3(1f, 0, 0), false);
        Color farther = LightManager.Instance.getTintForSprite(candle + new Vector3(4f, 0, 0), false);
        Color far = LightManager.Instance.getTintForSprite(candle + new Vector3(10f, 0, 0), false);

        // The blue channel drops from 1 to 4 to 10 units away, and at 10 the light no longer
        // changes the night tint.
        Assert.True(near.b > farther.b && farther.b > far.b);
        Assert.Equal(LightManager.Instance.nightTint, far);
        // A sprite marked as background gets the plain night tint even at the candle.
        Assert.Equal(LightManager.Instance.nightTint, LightManager.Instance.getTintForSprite(candle, true));
    }
}
