/*
 * Drives the character-selection scene. On start it hides both characters kept by GameManager and
 * removes the colliders and interaction components from the left character's face and body. A
 * button press either returns to StartScreen or stores the chosen CharacterType and loads
 * MainScreen. Instance is set in Awake, so other scripts can reach it only after this object has
 * woken.
 */
using System.Linq;
using UnityEngine;

public class SelectManager : MonoBehaviour
{
    /// <summary>
    /// Member names double as button names: ButtonPressed matches btnName against them exactly, so
    /// a button named AsianGirl selects AsianGirl.
    /// </summary>
    public enum CharacterType
    {
        CaucasianBoy, CaucasianGirl, AsianBoy, AsianGirl, AfricanBoy, AfricanGirl
    }

    private static SelectManager instance;
    public static SelectManager Instance {
        get {
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start ()
    {
        // All setup is skipped when no GameManager instance exists.
        if(GameManager.Instance != null)
        {
            SpineCharacters.EnableRenderersForCharacter(GameManager.Instance.leftSpineCharacter, false);
            SpineCharacters.EnableRenderersForCharacter(GameManager.Instance.rightSpineCharacter, false);

            // GetComponentInChildren<Transform> finds the character's own transform first, so Find
            // searches its direct children for these names.
            var faceAnimation = GameManager.Instance.leftSpineCharacter.GetComponentInChildren<Transform>().Find("FaceAnimation").gameObject.GetComponent<SkeletonAnimation>();
            var bodyAnimation = GameManager.Instance.leftSpineCharacter.GetComponentInChildren<Transform>().Find("BodyAnimation").gameObject.GetComponent<SkeletonAnimation>();

            // Every BoxCollider2D and SpineCharacterInteractions on both child animations is
            // destroyed.
            faceAnimation.gameObject.GetComponents<BoxCollider2D>().ToList().ForEach(boxCollider => Destroy(boxCollider));
            faceAnimation.gameObject.GetComponents<SpineCharacterInteractions>().ToList().ForEach(spineInteractions => Destroy(spineInteractions));
            bodyAnimation.gameObject.GetComponents<BoxCollider2D>().ToList().ForEach(boxCollider => Destroy(boxCollider));
            bodyAnimation.gameObject.GetComponents<SpineCharacterInteractions>().ToList().ForEach(spineInteractions => Destroy(spineInteractions));
        }
    }

    public void ButtonPressed(string btnName)
    {
        if (btnName == "HomeButton")
        {
            SoundManager.Instance.PlaySoundEffect(SoundManager.Instance.sfxPlayButton);
            Application.LoadLevel("StartScreen");

            Resources.UnloadUnusedAssets();
        }
        else if (System.Enum.IsDefined(typeof(CharacterType), btnName))
        {
            SoundManager.Instance.PlaySoundEffect(SoundManager.Instance.sfxPlayButton);
            GameManager.Instance.SelectedCharacter = (CharacterType)System.Enum.Parse(typeof(CharacterType), btnName);
            Application.LoadLevel("MainScreen");
            Resources.UnloadUnusedAssets();
        }
    }


}
