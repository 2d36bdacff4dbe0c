/*
 * Extension methods that pin a GameObject or Transform to one of the nine anchors handled below,
 * using Camera.main unless a camera is passed and a zero offset unless one is passed. Every
 * overload forwards to DoScreenPlacement. That method scales the offset from a 768 × 1024
 * reference layout to the current screen and adds half the object's on-screen size on the anchored
 * axes, so the object's edge rather than its centre sits at the offset. It then converts the
 * screen point to world space at the object's current depth.
 */
using UnityEngine;

public static class PositionOnScreenExtension
{
    public static void ScreenPlacement(this GameObject target, ScreenPosition position)
    {
    	DoScreenPlacement(target.transform, position, Vector2.zero, Camera.main);
    }

    public static void ScreenPlacement(this GameObject target, ScreenPosition position, Camera renderingCamera)
    {
        DoScreenPlacement(target.transform, position, Vector2.zero, renderingCamera);
    }

    public static void ScreenPlacement(this GameObject target, ScreenPosition position, Vector2 pixelsFromEdge)
    {  
        DoScreenPlacement(target.transform, position, pixelsFromEdge, Camera.main);
    }

    public static void ScreenPlacement(this GameObject target, ScreenPosition position, Vector2 pixelsFromEdge, Camera renderingCamera)
    {
        DoScreenPlacement(target.transform, position, pixelsFromEdge, renderingCamera); 
    }

    public static void ScreenPlacement(this Transform target, ScreenPosition position)
    {       
    	DoScreenPlacement(target.transform, position, Vector2.zero, Camera.main);
    }

    public static void ScreenPlacement(this Transform target, ScreenPosition position, Camera renderingCamera)
    {
        DoScreenPlacement(target.transform, position, Vector2.zero, renderingCamera);
    }

    public static void ScreenPlacement(this Transform target, ScreenPosition position, Vector2 pixelsFromEdge)
    {  
        DoScreenPlacement(target.transform, position, pixelsFromEdge, Camera.main);
    }

    public static void ScreenPlacement(this Transform target, ScreenPosition position, Vector2 pixelsFromEdge, Camera renderingCamera)
    {
        DoScreenPlacement(target.transform, position, pixelsFromEdge, renderingCamera); 
    }

    /// <summary>
    /// The offset is a copy, so the changes below do not reach the caller's Vector2.
    /// </summary>
    private static void DoScreenPlacement(this Transform target, ScreenPosition position, Vector2 pixelsFromEdge, Camera renderingCamera)
    { 
        Debug.Log("Pixels from edge: " + pixelsFromEdge);

        // Offsets are given in reference pixels, 768 wide by 1024 high in portrait and 1024 by 768
        // in landscape; an x offset of 20 on a 1536-wide portrait screen becomes 20 × 1536 / 768 =
        // 40 pixels.
        pixelsFromEdge.x *= (Screen.width / (Screen.width < Screen.height ? 768.0f : 1024.0f));
        pixelsFromEdge.y *= (Screen.height / (Screen.width < Screen.height ? 1024.0f : 768.0f));
       
        // Only the width and height of this rect are used, to shift the object inward by half its
        // size.
        Rect targetRect = Layout.GUIRectWithObject(target.gameObject);
        Vector3 targetPos = Vector3.zero;
        // Depth from the camera to the target, so the placed object keeps its z when the camera
        // looks along z without rotation.
        float zValue = -renderingCamera.transform.position.z + target.position.z;

        // Screen y grows upward, so a positive y offset moves the object down for the upper, left,
        // middle and right anchors and up for the lower ones. A positive x offset moves it right
        // for the left and middle anchors and left for the right ones.
        switch (position)
        {
            case ScreenPosition.UpperLeft:

                pixelsFromEdge.x += targetRect.width / 2.0f; // We want the top and center of the object, so must add half the width and height of the target to the pixels from edge
                pixelsFromEdge.y += targetRect.height / 2.0f;

                targetPos = renderingCamera.ScreenToWorldPoint(new Vector3(pixelsFromEdge.x, Screen.height - pixelsFromEdge.y, zValue));
                break;

            case ScreenPosition.UpperMiddle:

                pixelsFromEdge.y += targetRect.height / 2.0f;

                // Screen.width / 2 is integer division, so an odd width such as 1025 gives a
                // centre of 512.
                targetPos = renderingCamera.ScreenToWorldPoint(new Vector3((Screen.width / 2) + pixelsFromEdge.x, Screen.height - pixelsFromEdge.y, zValue));
                break;

            case ScreenPosition.UpperRight:

                pixelsFromEdge.x += targetRect.width / 2.0f;
                pixelsFromEdge.y += targetRect.height / 2.0f;

                targetPos = renderingCamera.ScreenToWorldPoint(new Vector3(Screen.width - pixelsFromEdge.x, Screen.height - pixelsFromEdge.y, zValue));
                break;

            case ScreenPosition.Left:

                pixelsFromEdge.x += targetRect.width / 2.0f;

                targetPos = renderingCamera.ScreenToWorldPoint(new Vector3(pixelsFromEdge.x, (Screen.height / 2) - pixelsFromEdge.y, zValue));
                break;

            case ScreenPosition.Middle:
                
                // No half size is added here, so the object's centre sits at the screen centre
                // plus the offset.
                targetPos = renderingCamera.ScreenToWorldPoint(new Vector3((Screen.width / 2) + pixelsFromEdge.x , (Screen.height / 2) - pixelsFromEdge.y, zValue));
                break;

            case ScreenPosition.Right:

                pixelsFromEdge.x += targetRect.width / 2.0f;
                targetPos = renderingCamera.ScreenToWorldPoint(new Vector3(Screen.width - pixelsFromEdge.x, (Screen.height / 2) - pixelsFromEdge.y, zValue));
                break;

            case ScreenPosition.LowerLeft:

                pixelsFromEdge.x += targetRect.width / 2.0f;
                pixelsFromEdge.y += targetRect.height / 2.0f;

                targetPos = renderingCamera.ScreenToWorldPoint(new Vector3(pixelsFromEdge.x, pixelsFromEdge.y, zValue));
                break;

            case ScreenPosition.LowerMiddle:

                pixelsFromEdge.y += targetRect.height / 2.0f;

                targetPos = renderingCamera.ScreenToWorldPoint(new Vector3((Screen.width / 2) + pixelsFromEdge.x, pixelsFromEdge.y, zValue));
                break;

            case ScreenPosition.LowerRight:

                pixelsFromEdge.x += targetRect.width / 2.0f;
                
                pixelsFromEdge.y += targetRect.height / 2.0f;

                targetPos = renderingCamera.ScreenToWorldPoint(new Vector3(Screen.width - pixelsFromEdge.x, pixelsFromEdge.y, zValue));
                break;
        }
       
        // A position value not handled by the switch leaves targetPos at zero, which moves the
        // target to the world origin.
        target.transform.position = targetPos;
    }
}
