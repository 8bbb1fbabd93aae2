using UnityEngine;

public class CharacterPickerArea : MonoBehaviour
{
    public Wall Wall;
    public Sidewalk Sidewalk;
    public SidewalkSurface SidewalkSurface;

    private float sidewalkBottomPos = -4.155f;
    
    void Start()
    {
        // Position the sidewalk onto the ground
        Vector3 pos = Vector3.zero;
        // The sidewalk is centered on its own height, so its bottom edge sits at
        // sidewalkBottomPos.
        pos.y = sidewalkBottomPos + (Sidewalk.Height/2);
        Sidewalk.transform.localPosition = pos;
		
		// Position Wall: Keep at bottom, so we don't have to resize again
        pos = Vector3.zero;
        // The wall's top edge is placed 0.04 below world y -6.69; then only the local y is kept,
        // with x and z set back to zero under the parent.
        pos.y = -6.69f - (Wall.Height/2) - 0.04f;
        Wall.transform.position =  pos;
        pos = Wall.transform.localPosition;
        pos.x = 0;
        pos.z = 0;
        Wall.transform.localPosition = pos;
    }
}
