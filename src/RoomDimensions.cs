/*
 * Lazily created singleton that measures the camera and background when it wakes. It prefers a
 * GUICamera's camera over the main one, derives pixels per world unit and the view size in units,
 * and takes the bounds around the Background object's sprites. Values are computed once in Awake
 * and only read afterwards.
 */
using UnityEngine;

public class RoomDimensions : MonoBehaviour 
{
    private static RoomDimensions instance;

    public static RoomDimensions Instance
    {
        get 
        {
            // Unity's overloaded bool treats a destroyed instance as missing, so a new one is
            // created.
            if (!instance)
            {
                // AddComponent runs Awake at once, so the values are ready when Instance returns.
                instance = new GameObject ("RoomDimensions").AddComponent<RoomDimensions>();
            }

            return instance;
        }        
    }

    private float pixelsPerUnit;
    public float PixelsPerUnit 
    {
        get 
        {
            return pixelsPerUnit;
        } 
    }
    
    private float screenWidthInPixels;
    public float ScreenWidthInPixels
    {
        get 
        {
            return screenWidthInPixels;
        } 
    }

    private float screenHeightInPixels;
    public float ScreenHeightInPixels 
    {
        get 
        {
            return screenHeightInPixels;
        } 
    }

    private float cameraWidth;
    public float CameraWidth 
    {
        get 
        {
            return cameraWidth;
        } 
    }

    private float cameraHeight;
    public float CameraHeight
    {
        get 
        {
            return cameraHeight;
        } 
    }

    private Bounds bounds;
    public Bounds Bounds 
    {
        get 
        {
            return bounds;
        } 
    }

    void Awake () 
    {
        GameObject o = GameObject.Find("Room");
        // Requires an object named Room in the scene; otherwise this throws.
        transform.parent = o.transform;

        Camera cam = Camera.main;
        if (GameObject.Find("GUICamera") != null && GameObject.Find("GUICamera").GetComponent<Camera>() != null)
        {
            cam = GameObject.Find("GUICamera").GetComponent<Camera>();
        }

        screenWidthInPixels = cam.pixelWidth;
        screenHeightInPixels = cam.pixelHeight;
        // An orthographic camera shows 2 × orthographicSize units vertically, so 768 pixels over
        // size 5 gives 76.8 pixels per unit, and a 1024-pixel width is 13.33 units.
        pixelsPerUnit = (cam.pixelHeight / (cam.orthographicSize * 2));

        cameraWidth = screenWidthInPixels / pixelsPerUnit;
        cameraHeight = screenHeightInPixels / pixelsPerUnit;

        // Setup bounds. This is a bit more hardcode than I like, but it assumes our background object is named "Background" and lives at the root level. 
        // Sure, we could use FindWithTag here instead, but that's slow. Is this really any better?
        GameObject background = GameObject.Find ("Background");
        if (background == null)
        {
            // Without a Background, bounds keeps its default of zero size at the origin.
            return;
        }

        // Sentinels that any sprite edge within ±1000 units replaces; with no sprites, min stays
        // above max.
        float minX = 1000;
        float maxX = -1000;
        float minY = 1000;
        float maxY = -1000;

        SpriteRenderer[] spriteRenderers = background.GetComponentsInChildren<SpriteRenderer>();

        foreach (SpriteRenderer spriteRenderer in spriteRenderers)
        {
            // Edges use the sprite asset's size around the transform position, so renderer scale
            // and rotation are not included.
            float leftX = spriteRenderer.transform.position.x - (spriteRenderer.sprite.bounds.size.x/2);
            float rightX = spriteRenderer.transform.position.x + (spriteRenderer.sprite.bounds.size.x/2);

            float bottomY = spriteRenderer.transform.position.y - (spriteRenderer.sprite.bounds.size.y/2);
            float topY = spriteRenderer.transform.position.y + (spriteRenderer.sprite.bounds.size.y/2);

            if (leftX < minX)
            {
                minX = leftX;
            }
            if (rightX > maxX)
            {
                maxX = rightX;
            }
            if (bottomY < minY)
            {
                minY = bottomY;
            }
            if (topY > maxY)
            {
                maxY = topY;
            }
        }

        bounds.SetMinMax (new Vector3 (minX, minY, 0), new Vector3 (maxX, maxY, 0));
    }
}
