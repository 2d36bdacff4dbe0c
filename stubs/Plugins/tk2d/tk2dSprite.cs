// Stand-in for the 2D Toolkit sprites: a small working replacement (a sprite names a definition of its collection).
using UnityEngine;

public class tk2dSpriteDefinition
{
	public string name;
	public Vector2 size = new Vector2(1, 1);

	public tk2dSpriteDefinition(string name) { this.name = name; }
}

// An asset shared by the sprites (not copied by Instantiate).
public class tk2dSpriteCollectionData : ScriptableObject
{
	public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];

	public int Count { get { return spriteDefinitions.Length; } }
}

public class tk2dUILayout : MonoBehaviour
{
}

public class tk2dSprite : MonoBehaviour
{
	public tk2dSpriteCollectionData Collection;
	public string spriteName;

	void Awake() { Refresh(); }

	void Update() { Refresh(); }

	public bool SetSprite(string name)
	{
		spriteName = name;
		if (Refresh() != null) return true;
		Debug.LogError("tk2dSprite " + gameObject.name + ": no sprite named " + name);
		return false;
	}

	public bool SetSprite(tk2dSpriteCollectionData newCollection, string name)
	{
		Collection = newCollection;
		return SetSprite(name);
	}

	public tk2dSpriteDefinition GetCurrentSpriteDef()
	{
		if (Collection != null)
			foreach (tk2dSpriteDefinition d in Collection.spriteDefinitions)
				if (d.name == spriteName) return d;
		return null;
	}

	// Local space, centred on the object, as the sprite's mesh.
	public Bounds GetBounds()
	{
		tk2dSpriteDefinition d = GetCurrentSpriteDef();
		return new Bounds(Vector3.zero, d != null ? new Vector3(d.size.x, d.size.y, 0) : Vector3.zero);
	}

	public Bounds GetUntrimmedBounds() { return GetBounds(); }

	tk2dSpriteDefinition Refresh()
	{
		Renderer r = GetComponent<MeshRenderer>();
		if (r == null) r = gameObject.AddComponent<MeshRenderer>();
		tk2dSpriteDefinition d = GetCurrentSpriteDef();
		Vector3 s = transform.lossyScale, size = GetBounds().size;
		r.bounds = new Bounds(transform.position, new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), 0));
		r.shows = d != null ? "sprite " + d.name : "";
		return d;
	}
}
