/*
 * Passes finished adds to the base logic only for money items, and toggles the animated sprite the
 * first time anything is added.
 */
using UnityEngine;

public class MoneySurface : TrashCanSurface
{
    public override void DidFinishAddingItem(DraggableItem item)
    {
        if (item is DraggableMoney)
        {
            base.DidFinishAddingItem(item);
        }

        if (GetComponent<AnimatedSprite>().hasBeenToggled == false)
        {
            GetComponent<AnimatedSprite>().ToggleState();
        }
    }

}
