/*
 * At Start, gives every listed sorting group and sprite the negated, int-truncated local y as its
 * sorting order, so lower objects draw in front; y 3.7 gives -3.
 */
using UnityEngine;
using UnityEngine.Rendering;

[ExecuteInEditMode]
public class SpriteSorter : MonoBehaviour
{
    public SortingGroup[] sorts;
    public SpriteRenderer[] sprites;

    private void Start()
    {
        foreach (SortingGroup getSort in sorts)
        {
            getSort.sortingOrder = -(int)transform.localPosition.y;
        }

        foreach (SpriteRenderer getSprite in sprites)
        {
            getSprite.sortingOrder = -(int)transform.localPosition.y;
        }
    }
}
