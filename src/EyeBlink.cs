/*
 * Makes a character blink by swapping its face sprite between an open-eyes sprite and a blink
 * sprite at random intervals. Awake schedules the first blink and loads both sprites from a
 * resource path built from the object's name and the texture suffix. Update flips the sprite each
 * time the scheduled time passes, and PauseBlink and ResumeBlink stop and restart that cycle.
 */
using UnityEngine;

public class EyeBlink : MonoBehaviour
{

    public SpriteRenderer OpenEyesSpriteRenderer;

    private Sprite ClosedEyesSprite;

    public float OpenEyesMaxInterval = 5f;
    public float OpenEyesMinInterval = 0.5f;

    public float ClosedEyesMaxInterval = 0.2f;
    public float ClosedEyesMinInterval = 0.05f;

    private float switchSpriteTime;

    private bool eyesAreOpen = true;

    private Sprite openEyesSprite;

    private bool pause;

    private void Awake ()
    {
        switchSpriteTime = Time.time + Random.Range (OpenEyesMinInterval, OpenEyesMaxInterval);

        LoadBlinkSprite ();
    }

    private void LoadBlinkSprite ()
    {
        string suffix = Utilities.Instance.TextureSuffix ();
        // Instantiated copies carry a "(Clone)" suffix, which would break the resource path.
        string name = gameObject.name.Replace ("(Clone)", string.Empty);

        string spritesheetResourceOpenEyes = "Graphics/Characters/" + name + "_" + suffix + "/Character_" + name;
        ClosedEyesSprite = SpriteTextureLoader.GetSprite (spritesheetResourceOpenEyes, "Character_" + name + "_Face_Blink");
        if (ClosedEyesSprite == null)
        {
            // Falls back to a standalone sprite resource when the spritesheet lookup returns null.
            ClosedEyesSprite = Resources.Load<Sprite> (spritesheetResourceOpenEyes + "_Face_Blink");
        }

        openEyesSprite = SpriteTextureLoader.GetSprite (spritesheetResourceOpenEyes, "Character_" + name + "_Face_Default");
        if (openEyesSprite == null)
        {
            openEyesSprite = Resources.Load<Sprite> (spritesheetResourceOpenEyes + "_Face_Default");
        }
    }

    void Update ()
    {
        if(pause)
            return;

        if (Time.time > switchSpriteTime)
        {
            if (eyesAreOpen)
            {
                OpenEyesSpriteRenderer.sprite = ClosedEyesSprite;

                // With the default ranges, closed eyes last 0.05 to 0.2 seconds and open eyes 0.5
                // to 5.
                switchSpriteTime = Time.time + Random.Range (ClosedEyesMinInterval, ClosedEyesMaxInterval);

                eyesAreOpen = false;
            }
            else
            {
                OpenEyesSpriteRenderer.sprite = openEyesSprite;
                switchSpriteTime = Time.time + Random.Range (OpenEyesMinInterval, OpenEyesMaxInterval);
                
                eyesAreOpen = true;
            }
        }
    }

    public void PauseBlink ()
    {
        // Update returns early, so whichever sprite is showing stays until resumed.
        pause = true;
    }

    public void ResumeBlink ()
    {
        pause = false;
        // The next swap comes one second after resuming, from whichever state was paused.
        switchSpriteTime = Time.time + 1;
    }
}
