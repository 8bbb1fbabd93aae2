using UnityEngine;

/// <summary>
/// A drink on a draggable item. Each dragged frame DrinkOrRefill looks at what the container is
/// held against: a character's mouth takes a serving, a container below is filled from it, and a
/// container above fills it. One contact gives one serving; for the next the container has to be
/// taken away and brought back.
/// </summary>
public class DrinkContainerSurface : Surface {
    public int numberOfDrinkServings = 3;
    public int maxDrinkServings = 3;
    public Color liquidColor = Color.white;
    public float pourAngle = 45.0f;

    Object contact;

    public void DrinkOrRefill() {
        Vector2 top = new Vector2(transform.position.x, TopEdge());
        Vector2 bottom = new Vector2(transform.position.x, BottomEdge());
        CharacterHeadSurface mouth = SurfaceManager.Instance.MouthAtPosition(top);
        DrinkContainerSurface below = SurfaceManager.Instance.DrinkContainerBelowPosition(bottom, this);
        DrinkContainerSurface above = SurfaceManager.Instance.DrinkContainerAbovePosition(top, this);

        Object current = mouth != null ? mouth : below != null ? below : (Object)above;
        if (current == contact) {
            return;
        }
        contact = current;
        Tip(false);

        if (mouth != null) {
            if (numberOfDrinkServings > 0) {
                TakeServing(false);
            }
        } else if (below != null) {
            if (numberOfDrinkServings > 0 && below.numberOfDrinkServings < below.maxDrinkServings) {
                below.RefillDrinkItem(liquidColor);
                Tip(true);
                TakeServing(true);
            }
        } else if (above != null) {
            if (above.numberOfDrinkServings > 0 && numberOfDrinkServings < maxDrinkServings) {
                RefillDrinkItem(above.liquidColor);
                above.TakeServing(false);
            }
        }
    }

    public virtual void RefillDrinkItem(Color newLiquidColor) {
        liquidColor = newLiquidColor;
        numberOfDrinkServings = maxDrinkServings;
    }

    public virtual void EmptyDrinkItem(bool shouldRotate) {
        numberOfDrinkServings = 0;
        Tip(shouldRotate);
    }

    void TakeServing(bool pouring) {
        numberOfDrinkServings--;
        if (numberOfDrinkServings <= 0) {
            EmptyDrinkItem(pouring);
        }
    }

    /// <summary>
    /// A pouring container is tipped over the one it pours into, and rights itself when it is taken
    /// away.
    /// </summary>
    void Tip(bool pouring) {
        DraggableItem item = GetComponent<DraggableItem>();
        if (item != null && item.IsBeingDragged) {
            item.RotateToAngle(pouring ? item.originalRotation + pourAngle : item.originalRotation);
        }
    }
}
