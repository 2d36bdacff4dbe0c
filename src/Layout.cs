/*
 * Finds the screen rectangle around a renderer's bounds. It projects the eight box corners with
 * the main camera and keeps their minimum and maximum x and y.
 */
using UnityEngine;

public class Layout : MonoBehaviour {

	public static Rect GUIRectWithObject(GameObject go) 
    {
        Vector3 cen = go.renderer.bounds.center;
        Vector3 ext = go.renderer.bounds.extents;
        Vector2[] extentPoints = new Vector2[8]{
(Vector2)Camera.main.WorldToScreenPoint(new Vector3(cen.x-ext.x, cen.y-ext.y, cen.z-ext.z)),
(Vector2)Camera.main.WorldToScreenPoint(new Vector3(cen.x+ext.x, cen.y-ext.y, cen.z-ext.z)),
(Vector2)Camera.main.WorldToScreenPoint(new Vector3(cen.x-ext.x, cen.y-ext.y, cen.z+ext.z)),
(Vector2)Camera.main.WorldToScreenPoint(new Vector3(cen.x+ext.x, cen.y-ext.y, cen.z+ext.z)),
(Vector2)Camera.main.WorldToScreenPoint(new Vector3(cen.x-ext.x, cen.y+ext.y, cen.z-ext.z)),
(Vector2)Camera.main.WorldToScreenPoint(new Vector3(cen.x+ext.x, cen.y+ext.y, cen.z-ext.z)),
(Vector2)Camera.main.WorldToScreenPoint(new Vector3(cen.x-ext.x, cen.y+ext.y, cen.z+ext.z)),
(Vector2)Camera.main.WorldToScreenPoint(new Vector3(cen.x+ext.x, cen.y+ext.y, cen.z+ext.z))
        };
        // The rectangle is in WorldToScreenPoint pixels, with the origin at the bottom-left of the
        // screen; each point's depth is dropped by the cast to Vector2.
        Vector2 min = extentPoints[0];
        Vector2 max = extentPoints[0];
        foreach (Vector2 v in extentPoints) {
            min = Vector2.Min(min, v);
            max = Vector2.Max(max, v);
        }
        return new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
    }
}
