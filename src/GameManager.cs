using UnityEngine;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// The one persistent game object: kept across scene loads, it holds the two shared characters,
/// their clothes record, the chosen character and the character materials.
/// </summary>
public class GameManager : MonoBehaviour {
	public GameObject leftSpineCharacter;
	public GameObject rightSpineCharacter;
	public SpineCharacterClothes spineCharacterClothes;
	public bool hasCharacterBeenSelected;
	public Material[] characterMaterials;
	public bool materialsAreLoaded;

	private SelectManager.CharacterType selectedCharacter;

	private static GameManager instance;
	public static GameManager Instance {
		get {
			return instance;
		}
	}

	/// <summary>
	/// Storing the choice marks it as made and records the character's name on the clothes record
	/// when that exists.
	/// </summary>
	public SelectManager.CharacterType SelectedCharacter {
		get {
			return selectedCharacter;
		}
		set {
			selectedCharacter = value;
			hasCharacterBeenSelected = true;
			if(spineCharacterClothes != null) {
				spineCharacterClothes.character = value.ToString();
			}
		}
	}

	void Awake() {
		// A GameManager that a later scene brings removes itself, so the first one stays in charge.
		if(instance != null) {
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
		LoadCharacterMaterials();
	}

	/// <summary>
	/// One material per page of the character atlas, its texture the page image; done in Awake so the
	/// first CreateSpineCharacter finds them.
	/// </summary>
	void LoadCharacterMaterials() {
		TextAsset atlas = Resources.Load("Characters/CostumePartyCharacters.atlas", typeof(TextAsset)) as TextAsset;
		List<Material> materials = new List<Material>();
		// In the atlas text a page starts with a line holding the page's file name.
		foreach(string line in atlas.text.Split('\n')) {
			string page = line.Trim();
			if(page.EndsWith(".png")) {
				Material material = new Material(Shader.Find("Spine/Skeleton"));
				material.mainTexture = Resources.Load("Characters/" + Path.GetFileNameWithoutExtension(page), typeof(Texture2D)) as Texture2D;
				materials.Add(material);
			}
		}
		characterMaterials = materials.ToArray();
		materialsAreLoaded = true;
	}
}
