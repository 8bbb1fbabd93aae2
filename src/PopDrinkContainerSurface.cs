/*
 * Switches a drink container between its original sprite and an empty variant as it is refilled or
 * emptied, by setting a sprite name on the attached texture loader and reloading it.
 */
using UnityEngine;

public class PopDrinkContainerSurface : DrinkContainerSurface
{
    private string originalSpriteName;

    public override void Start()
    {
        base.Start();

        // Captured after base start so that a later refill can restore this exact name.
        originalSpriteName = gameObject.GetComponent<SpriteRenderer>().sprite.name;

        if (numberOfDrinkServings == 0)
        {
            LoadEmptySprite();
        }
    }
    
    public override void RefillDrinkItem(Color newLiquidColor)
    {
        base.RefillDrinkItem(newLiquidColor);
        LoadOriginalSprite();
    }

    public override void EmptyDrinkItem(bool shouldRotate)
    {
        base.EmptyDrinkItem(shouldRotate);
        LoadEmptySprite();
    }

    private void LoadEmptySprite()
    {
        string[] splitSearch = originalSpriteName.Split('_');

        SpriteTextureLoader spriteTextureLoader = gameObject.GetComponent<SpriteTextureLoader>();
        // Only the text before the first underscore is kept; for example Cup_Red becomes
        // Cup_Empty.
        spriteTextureLoader.spriteName = splitSearch[0] + "_Empty";

        spriteTextureLoader.LoadSprite();
    }

    private void LoadOriginalSprite()
    {
        SpriteTextureLoader spriteTextureLoader = gameObject.GetComponent<SpriteTextureLoader>();
        spriteTextureLoader.spriteName = originalSpriteName;

        spriteTextureLoader.LoadSprite();
    }
}
