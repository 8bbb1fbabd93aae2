/*
 * Builds the lighting objects of the park: a light manager, a tappable sun-and-moon sprite holding
 * two celestial bodies, a looping ambience object with day and night clip names, a draggable
 * fading lamp, a draggable candle and a wall lamp with a blinking tappable component. Each object
 * is made through ParkScene's helpers and then set up by adding components and filling their
 * public fields. Build ends by adding Describe to ParkScene.Describers, so that state text can be
 * produced for these objects.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Day and night: the light manager, the sun and moon in the sky (a tap on them turns day into
/// night), the park's ambience, a fading lamp and a candle on the floor, and a broken wall lamp that
/// flickers until it is tapped.
/// </summary>
public static class LightScene {
    public static void Build(Transform room) {
        ParkScene.Make("LightManager", null, 0, 0).AddComponent<LightManager>();

        // The sorting order comes from the sprite's bottom edge through ToggleScene.Order, here
        // 5.5 - 2.4 / 2 = 4.3.
        GameObject sky = ParkScene.MakeSprite("SunAndMoon", ParkScene.Floor, -3f, 5.5f, 2.4f, 2.4f, ToggleScene.Order(5.5f, 2.4f));
        Sun sun = sky.AddComponent<Sun>();
        // Both bodies are created at the sky's own position and parented to it.
        sun.sunBody = Body("SunBody", sky.transform);
        sun.moonBody = Body("MoonBody", sky.transform);
        // ToggleSun goes on ahead of TappableItem, the same order ToggleScene keeps for its
        // toggles.
        sky.AddComponent<ToggleSun>();
        sky.AddComponent<TappableItem>();

        GameObject ambience = ParkScene.Make("Ambience", null, 0, 0);
        ambience.AddComponent<AudioParams>().loop = true;
        AmbienceDayAndNight sounds = ambience.AddComponent<AmbienceDayAndNight>();
        sounds.dayAmbience = "ParkDay";
        sounds.nightAmbience = "ParkNight";

        GameObject lamp = ParkScene.MakeSprite("Lamp", ParkScene.Floor, 1.75f, -2.4f, 0.8f, 2.4f);
        FadableLightSource lampLight = lamp.AddComponent<FadableLightSource>();
        lampLight.maxBrightness = 8f;
        lampLight.range = 5f;
        lampLight.fadeTime = 0.5f;
        lampLight.onDelay = 0.2f;
        lamp.AddComponent<DraggableItem>();

        GameObject candle = ParkScene.MakeSprite("Candle", ParkScene.Floor, 5.8f, -4.5f, 0.3f, 0.6f);
        CandleLightSource candleLight = candle.AddComponent<CandleLightSource>();
        candleLight.maxBrightness = 7.5f;
        // The current brightness is set equal to the maximum, so the candle begins at its full
        // 7.5.
        candleLight.currentBrightness = 7.5f;
        candle.AddComponent<DraggableItem>();

        // Its order is taken from the bottom edge, 3 - 0.8 / 2 = 2.6.
        GameObject wallLamp = ParkScene.MakeSprite("WallLamp", ParkScene.Floor, -9f, 3f, 0.6f, 0.8f, ToggleScene.Order(3f, 0.8f));
        wallLamp.AddComponent<LightSource>().maxBrightness = 6f;
        wallLamp.AddComponent<BlinkingTappableLamp>();

        ParkScene.Describers.Add(Describe);
    }

    /// <summary>
    /// A celestial body with its face, blinking face and two rays, all blank sprites.
    /// </summary>
    static CelestialBody Body(string name, Transform parent) {
        Vector3 at = parent.position;
        GameObject body = ParkScene.Make(name, parent, at.x, at.y);
        foreach (string part in new string[] { "Rays1", "Rays2", "Face", "FaceBlink" }) {
            // Rays parts are 3 by 3 and face parts 1.6 by 1.6, all at the parent's world position.
            GameObject go = ParkScene.MakeSprite(part, body.transform, at.x, at.y, part.StartsWith("Rays") ? 3f : 1.6f, part.StartsWith("Rays") ? 3f : 1.6f);
            // Switching off each part's BoxCollider2D leaves the SunAndMoon sprite's collider as
            // the only enabled one in the sky.
            go.GetComponent<BoxCollider2D>().enabled = false;
        }
        // The blinking face starts hidden, and only the plain face is drawn.
        body.transform.FindChild("FaceBlink").GetComponent<SpriteRenderer>().enabled = false;
        return body.AddComponent<CelestialBody>();
    }

    /// <summary>
    /// Joins the state words that apply to the object with commas: a toggled sun that is still
    /// changing gives "night, changing", and the lit candle gives "brightness 7.5". Any object with
    /// a Sun must also carry a ToggleSun, as Build arranges.
    /// </summary>
    static string Describe(GameObject go) {
        List<string> parts = new List<string>();
        Sun sun = go.GetComponent<Sun>();
        if (sun != null) {
            parts.Add(go.GetComponent<ToggleSun>().hasBeenToggled ? "night" : "day");
            if (sun.IsBusyToggling()) {
                parts.Add("changing");
            }
        }
        LightSource light = go.GetComponent<LightSource>();
        if (light != null) {
            parts.Add("brightness " + light.currentBrightness.ToString("0.0"));
        }
        BlinkingTappableLamp broken = go.GetComponent<BlinkingTappableLamp>();
        if (broken != null) {
            parts.Add(broken.hasBeenFixed ? "fixed" : "flickering");
        }
        AudioSource source = go.GetComponent<AudioSource>();
        // Volume is reported only while the source is playing, to two decimals.
        if (source != null && source.isPlaying) {
            parts.Add("volume " + source.volume.ToString("0.00"));
        }
        // Null means this describer has nothing to say about the object.
        return parts.Count > 0 ? string.Join(", ", parts.ToArray()) : null;
    }
}
