/*
 * Places this object at a chosen screen anchor with a pixel offset, once in Start.
 */
using UnityEngine;

public class PositionOnScreen : MonoBehaviour
{
    public ScreenPosition position;
    public Vector2 pixelOffset;

    void Start()
    {
        transform.ScreenPlacement(position, pixelOffset);
    }
}
