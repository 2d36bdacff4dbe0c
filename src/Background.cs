using UnityEngine;

/// <summary>
/// Marks the root of a background prefab; MainScreenManager moves, re-layers and destroys it.
/// </summary>
public class Background : MonoBehaviour {
}
