using UnityEngine;

/// <summary>
/// The TV as a surface for movie discs. Its "Picture" child shows while the TV is on: the movie
/// of the last disc put in (a sprite named after the disc under moviePath), else the channel
/// picture it has in the scene.
/// </summary>
public class TVSurface : Surface {
    public string moviePath = "Graphics/Movies/";

    SpriteRenderer picture;
    Sprite channelSprite;
    bool isOn;

    public void updateTV(bool on) {
        isOn = on;
        ShowPicture();
    }

    /// <summary>
    /// The disc goes into the TV's slot (its bottom centre) and the TV switches on.
    /// </summary>
    public void insertDisc(DraggableMovieDisc disc) {
        disc.transform.parent = transform;
        disc.transform.position = new Vector3(transform.position.x, BottomEdge() + disc.ItemSize().y * 0.5f, disc.transform.position.z);
        AddToSurface(disc, disc.transform.position.y);

        ToggleTV tv = GetComponent<ToggleTV>();
        if (tv != null && !tv.hasBeenToggled) {
            tv.ToggleState();
        }
        else {
            ShowPicture();
        }
    }

    public override void RemoveItemFromSurface(GeneralItem item) {
        base.RemoveItemFromSurface(item);
        ShowPicture();
    }

    public override void DoInitialSorting() {
        base.DoInitialSorting();
        ShowPicture();
    }

    public DraggableMovieDisc CurrentDisc() {
        for (int i = itemsOnSurface.Count - 1; i >= 0; i--) {
            if (itemsOnSurface[i] is DraggableMovieDisc) {
                return (DraggableMovieDisc)itemsOnSurface[i];
            }
        }
        return null;
    }

    void ShowPicture() {
        if (picture == null) {
            picture = transform.FindChild("Picture").GetComponent<SpriteRenderer>();
            channelSprite = picture.sprite;
        }
        picture.enabled = isOn;
        Sprite movie = null;
        if (CurrentDisc() != null) {
            movie = Resources.Load<Sprite>(moviePath + CurrentDisc().name);
        }
        picture.sprite = movie != null ? movie : channelSprite;
    }
}
