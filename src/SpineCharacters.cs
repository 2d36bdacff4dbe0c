/*
 * Builds and dresses two-part Spine characters, a face skeleton and a body skeleton that are
 * always handled as a pair. CreateSpineCharacter assembles the data assets at runtime from
 * Resources text assets and resets both SkeletonAnimation components. The other methods then read
 * the skeletonDataAsset and skeleton from those components. BasicClothesCharacter and
 * RandomizeCharacter pick a skin pair by index and set slot attachments, and they share the static
 * lastRandomCharacter so that two random picks in a row differ. The play methods drive track 0 or
 * queued tracks, and PlayAnimation also plays a voice clip chosen from the skin name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Spine;
using UnityEngine;
using Attachment = Spine.Attachment;
using Slot = Spine.Slot;
using Random = UnityEngine.Random;
using AnimationState = Spine.AnimationState;

public class SpineCharacters : MonoBehaviour {
    /// <summary>
    /// Index of the previous random character pick, shared by BasicClothesCharacter and
    /// RandomizeCharacter; -1 means no random pick has happened yet.
    /// </summary>
    private static int lastRandomCharacter = -1;

    public static void CreateSpineCharacter(SkeletonAnimation characterFaceAnimation,
        SkeletonAnimation characterBodyAnimation, float scale = 0.01f) {
        Debug.Log("Materials = " + GameManager.Instance.characterMaterials.Length);
        var atlasData = Resources.Load("Characters/CostumePartyCharacters.atlas", typeof(TextAsset)) as TextAsset;
        var atlasMaterial = ScriptableObject.CreateInstance<AtlasAsset>();
        atlasMaterial.atlasFile = atlasData;
        atlasMaterial.materials = GameManager.Instance.characterMaterials;

        var skeletonData = Resources.Load("Characters/body", typeof(TextAsset)) as TextAsset;
        var skeletonDataAsset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
        skeletonDataAsset.atlasAsset = atlasMaterial;
        skeletonDataAsset.skeletonJSON = skeletonData;
        skeletonDataAsset.scale = scale;
        // Entries at the same index in fromAnimation and toAnimation form a mix pair (idle1 to
        // idle1, and so on), and the matching duration array of three zeros gives each pair a mix
        // time of 0.
        skeletonDataAsset.fromAnimation = new[] {"idle1", "idle2", "idle3"};
        skeletonDataAsset.toAnimation = new[] {"idle1", "idle2", "idle3"};
        skeletonDataAsset.duration = new float[3];

        // The face gets its own AtlasAsset, but it is built from the same atlas text and the same
        // GameManager material array as the body.
        var faceAtlasMaterial = ScriptableObject.CreateInstance<AtlasAsset>();
        faceAtlasMaterial.atlasFile = atlasData;
        faceAtlasMaterial.materials = GameManager.Instance.characterMaterials;

        var faceSkeletonData = Resources.Load("Characters/face", typeof(TextAsset)) as TextAsset;
        var faceSkeletonDataAsset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
        faceSkeletonDataAsset.atlasAsset = faceAtlasMaterial;
        faceSkeletonDataAsset.skeletonJSON = faceSkeletonData;
        faceSkeletonDataAsset.scale = scale;
        faceSkeletonDataAsset.fromAnimation = new[] {"idle1", "idle2", "idle3"};
        faceSkeletonDataAsset.toAnimation = new[] {"idle1", "idle2", "idle3"};
        faceSkeletonDataAsset.duration = new float[3];

        characterBodyAnimation.skeletonDataAsset = skeletonDataAsset;
        characterBodyAnimation.initialSkinName = "Caucasian_Body";
        // Reset is called only after the data asset and initial skin are assigned, so the
        // component rebuilds its skeleton from them; looping is switched off afterwards.
        characterBodyAnimation.Reset();
        characterBodyAnimation.loop = false;

        characterFaceAnimation.skeletonDataAsset = faceSkeletonDataAsset;
        characterFaceAnimation.initialSkinName = "Caucasian_Male";
        characterFaceAnimation.Reset();
        characterFaceAnimation.loop = false;
    }

    /// <summary>
    /// Queues each name with AddAnimation, non-looping and delayed by a random 0 to randomDelayMax
    /// seconds. With separateTracks the names go to tracks 0, 1, 2 and so on, and they start
    /// independently. Otherwise they all stack on track 0 and play one after another; for example,
    /// three names with separateTracks false play in order.
    /// </summary>
    public static void PlayAnimationQueue(string[] animationNames, float randomDelayMax,
        SkeletonAnimation skeletonAnimation, bool loop = false, bool separateTracks = false) {
        int track = 0;
        TrackEntry trackEntry = null;
        foreach (string animationName in animationNames) {
            trackEntry = skeletonAnimation.state.AddAnimation(separateTracks ? track++ : 0, animationName, false,
                Random.Range(0f, randomDelayMax));
            trackEntry.Complete += delegate(AnimationState state, int trackIndex, int loopCount) {
                Debug.Log("State = " + state + " Track = " + track);
            };
        }
    }

    /// <summary>
    /// Coroutine that waits delay seconds, clears every track so nothing from earlier plays
    /// remains, then starts the queue fresh. It runs only when started through StartCoroutine on
    /// some MonoBehaviour.
    /// </summary>
    private static IEnumerator DelayedAnimationQueue(string[] animationNames,
        float randomDelayMax, SkeletonAnimation skeletonAnimation, bool loop = false,
        bool separateTracks = false, float delay = 3f) {
        Debug.Log("Delayed animation queue started");
        yield return new WaitForSeconds(delay);
        skeletonAnimation.state.ClearTracks();
        PlayAnimationQueue(animationNames, randomDelayMax, skeletonAnimation, loop, separateTracks);
    }

    /// <summary>
    /// Random.Range with int bounds excludes the upper bound, so any index from 0 to Length-1 can
    /// be picked. An empty array yields index 0, and the access then throws.
    /// </summary>
    public static void PlayRandomAnimation(string[] animationNames, SkeletonAnimation skeletonAnimation) {
        PlayAnimation(animationNames[Random.Range(0, animationNames.Length)], skeletonAnimation);
    }

    public static void PlayAnimation(string animationName, SkeletonAnimation skeletonAnimation,
        string soundName = null) {
        // Does nothing while track 0 still holds an entry, so a new animation and its sound never
        // cut into one already playing on that track.
        if (skeletonAnimation.state.GetCurrent(0) == null) {
            skeletonAnimation.state.SetAnimation(0, animationName, false);
            string genderTypeChar;
            // The sound prefix comes from this skeleton's skin name. A skin not listed, such as
            // the body's Caucasian_Body, falls to the default prefix.
            switch (skeletonAnimation.skeleton.skin.name) {
                case "African_Female":
                    genderTypeChar = "GIRL 1_";
                    break;
                case "Asian_Female":
                    genderTypeChar = "GIRL 2_";
                    break;
                case "Caucasian_Female":
                    genderTypeChar = "GIRL 3_";
                    break;
                case "African_Male":
                    genderTypeChar = "BOY_1_";
                    break;
                case "Asian_Male":
                    genderTypeChar = "BOY 2_";
                    break;
                case "Caucasian_Male":
                    genderTypeChar = "BOY 3_";
                    break;
                default:
                    genderTypeChar = "GIRL 1_";
                    break;
            }

            string fullSoundName;
            // Example: skin Asian_Male, animation wave and no soundName give BOY 2_WAVE, which is
            // loaded from Characters/Sounds/BOY 2_WAVE. An explicit soundName is prefixed but not
            // upper-cased.
            fullSoundName = soundName != null ? genderTypeChar + soundName : genderTypeChar + animationName.ToUpper();

            Debug.Log("Sound = " + fullSoundName);
            var resource = Resources.Load("Characters/Sounds/" + fullSoundName);
            Debug.Log("Sound effect loaded length = " + ((AudioClip) resource).length);
            SoundManager.Instance.PlayCharacterSoundEffect(resource);
        }
    }

    public static void RandomizeAnimations(SkeletonAnimation characterFaceAnimation,
        SkeletonAnimation characterBodyAnimation) {
        var random = 0;

        // Face and body each pick any animation in their own skeleton data with equal chance and
        // independently, so the two parts may play different animations.
        random = Random.Range(0, characterFaceAnimation.skeletonDataAsset.GetAnimationStateData().SkeletonData
            .Animations.Count);
        characterFaceAnimation.state.SetAnimation(0,
            characterFaceAnimation.skeletonDataAsset.GetAnimationStateData().SkeletonData.Animations.ToArray()[random],
            false);

        random = Random.Range(0, characterBodyAnimation.skeletonDataAsset.GetAnimationStateData().SkeletonData
            .Animations.Count);
        characterBodyAnimation.state.SetAnimation(0,
            characterBodyAnimation.skeletonDataAsset.GetAnimationStateData().SkeletonData.Animations.ToArray()[random],
            false);
    }

    public static void BasicClothesCharacter(SkeletonAnimation faceAnimation, SkeletonAnimation bodyAnimation) {
        int characterChoice;
        // A stored selection is used as is. Its int value must be 0 to 5 to reach a mapped case;
        // any other value falls to the default, which gives the same pair as case 1.
        if (GameManager.Instance.hasCharacterBeenSelected) {
            characterChoice = (int) GameManager.Instance.SelectedCharacter;
        }
        else {
            // Random.Range(0, 6) yields 0 to 5. A repeat of the last pick is nudged: 4 or 5 step
            // down and 0 to 3 step up. For example, last 5 and roll 5 give 4, and last 2 and roll
            // 2 give 3, so two random picks in a row never match.
            characterChoice = Random.Range(0, 6);

            if (lastRandomCharacter != -1 && lastRandomCharacter == characterChoice) {
                if (characterChoice + 2 > 5) {
                    characterChoice--;
                }
                else {
                    characterChoice++;
                }
            }

            lastRandomCharacter = characterChoice;
        }

        int bodyIndex = 0;
        int faceIndex = 0;

        // Maps the choice to indices in the skeleton data's Skins list, so the result depends on
        // the order of skins in the exported data. Each body serves two faces: body 3 with faces 6
        // and 5, body 2 with 4 and 3, and body 1 with 2 and 1.
        switch (characterChoice) {
            case 0:
                bodyIndex = 3;
                faceIndex = 6;
                break;
            case 1:
                bodyIndex = 3;
                faceIndex = 5;
                break;
            case 2:
                bodyIndex = 2;
                faceIndex = 4;
                break;
            case 3:
                bodyIndex = 2;
                faceIndex = 3;
                break;
            case 4:
                bodyIndex = 1;
                faceIndex = 2;
                break;
            case 5:
                bodyIndex = 1;
                faceIndex = 1;
                break;
            default:
                bodyIndex = 3;
                faceIndex = 5;
                break;
        }

        // SetSlotsToSetupPose follows SetSkin so the slots show the new skin's attachments instead
        // of ones left over from the previous skin.
        var bodySkeleton = bodyAnimation.skeletonDataAsset.GetSkeletonData(false);
        var bodySkin = bodySkeleton.Skins[bodyIndex];
        Debug.Log("Body skin = " + bodySkin.Name);
        bodyAnimation.skeleton.SetSkin(bodySkin);
        bodyAnimation.skeleton.SetSlotsToSetupPose();

        var faceSkeleton = faceAnimation.skeletonDataAsset.GetSkeletonData(false);
        var faceSkin = faceSkeleton.Skins[faceIndex];
        Debug.Log("Face skin = " + faceSkin.Name);
        faceAnimation.skeleton.SetSkin(faceSkin);
        faceAnimation.skeleton.SetSlotsToSetupPose();

        // set clothes
        faceAnimation.skeleton.SetAttachment("head_gear", null);
        // Passing null to SetAttachment empties a slot, which removes accessories and shoes left
        // from an earlier themed outfit.
        faceAnimation.skeleton.SetAttachment("face_acc", null);

        bodyAnimation.skeleton.SetAttachment("neck_acc", null);
        bodyAnimation.skeleton.SetAttachment("waist_acc", null);
        // Basic clothes are fixed unisex attachments, whatever skin pair was chosen.
        bodyAnimation.skeleton.SetAttachment("upper_clothes", "basic clothes/upper_unisex");
        bodyAnimation.skeleton.SetAttachment("lower_clothes", "basic clothes/lower_unisex");
        bodyAnimation.skeleton.SetAttachment("left_sleeve", "basic clothes/sleeves_left_unisex");
        bodyAnimation.skeleton.SetAttachment("right_sleeve", "basic clothes/sleeves_left_unisex");
        bodyAnimation.skeleton.SetAttachment("left_shoe", null);
        bodyAnimation.skeleton.SetAttachment("right_shoe", null);

        // RefreshClothes runs only when GameManager holds a clothes component, and only after
        // every attachment has been set.
        if (GameManager.Instance.spineCharacterClothes != null) GameManager.Instance.spineCharacterClothes.RefreshClothes();
    }

    /// <summary>
    /// Uses the same character pick and skin mapping as BasicClothesCharacter, then dresses a full
    /// themed outfit. A theme of 0 or more is used directly instead of a random one.
    /// </summary>
    public static void RandomizeCharacter(SkeletonAnimation faceAnimation, SkeletonAnimation bodyAnimation,
        int theme = -1) {
        int characterChoice;
        if (GameManager.Instance.hasCharacterBeenSelected) {
            characterChoice = (int) GameManager.Instance.SelectedCharacter;
        }
        else {
            characterChoice = Random.Range(0, 6);

            if (lastRandomCharacter != -1 && lastRandomCharacter == characterChoice) {
                if (characterChoice + 2 > 5) {
                    characterChoice--;
                }
                else {
                    characterChoice++;
                }
            }

            lastRandomCharacter = characterChoice;
        }

        int bodyIndex = 0;
        int faceIndex = 0;

        switch (characterChoice) {
            case 0:
                bodyIndex = 3;
                faceIndex = 6;
                break;
            case 1:
                bodyIndex = 3;
                faceIndex = 5;
                break;
            case 2:
                bodyIndex = 2;
                faceIndex = 4;
                break;
            case 3:
                bodyIndex = 2;
                faceIndex = 3;
                break;
            case 4:
                bodyIndex = 1;
                faceIndex = 2;
                break;
            case 5:
                bodyIndex = 1;
                faceIndex = 1;
                break;
            default:
                bodyIndex = 3;
                faceIndex = 5;
                break;
        }

        var bodySkeleton = bodyAnimation.skeletonDataAsset.GetSkeletonData(false);
        var bodySkin = bodySkeleton.Skins[bodyIndex];
        Debug.Log("Body skin = " + bodySkin.Name);
        bodyAnimation.skeleton.SetSkin(bodySkin);
        bodyAnimation.skeleton.SetSlotsToSetupPose();

        int color = Random.Range(1, 4);
        // A random theme index is 0 to 11, and each theme owns two indices, so all six themes are
        // equally likely. A passed theme above 11 falls to the Pirate default; for example, theme
        // 5 gives Dancer.
        int themeIndex = theme >= 0 ? theme : Random.Range(0, 12);
        Debug.Log("Theme type = " + themeIndex);

        string themeName;
        switch (themeIndex) {
            case 0: // clown
            case 1:
                themeName = "Clown";
                break;
            case 2:
            case 3:
                themeName = "Cowboy";
                break;
            case 4: // dancer 
            case 5:
                themeName = "Dancer";
                break;
            case 6: // pirate
            case 7:
                themeName = "Pirate";
                break;
            case 8: // princess
            case 9:
                themeName = "Princess";
                break;
            case 10: // sporty
            case 11:
                themeName = "Sports";
                break;
            default:
                themeName = "Pirate";
                break;
        }

        var faceSkeleton = faceAnimation.skeletonDataAsset.GetSkeletonData(false);
        var faceSkin = faceSkeleton.Skins[faceIndex];
        Debug.Log("Face skin = " + faceSkin.Name);
        faceAnimation.skeleton.SetSkin(faceSkin);
        faceAnimation.skeleton.SetSlotsToSetupPose();

        // set clothes
        faceAnimation.skeleton.SetAttachment("head_gear", themeName + "/1.Headgear/hat_" + Random.Range(1, 7));
        // Each accessory draws its own number from 1 to 6, so the headgear, face, neck and waist
        // pieces are chosen independently of each other.
        faceAnimation.skeleton.SetAttachment("face_acc", themeName + "/3.Faceacc/faceacc_" + Random.Range(1, 7));
        bodyAnimation.skeleton.SetAttachment("neck_acc", themeName + "/2.Neckacc/neckacc_" + Random.Range(1, 7));
        bodyAnimation.skeleton.SetAttachment("waist_acc", themeName + "/4.Waistacc/waistacc_" + Random.Range(1, 7));

        // Gender comes from the face skin set above; for example, Asian_Female gives FEMALE. It
        // selects the upper, lower, sleeve and footgear folders, while headgear and accessories
        // come from folders without a gender.
        string genderString = faceSkin.Name.Contains("Female") ? "FEMALE" : "MALE";

        bodyAnimation.skeleton.SetAttachment("lower_clothes",
            themeName + "/7.Lower " + genderString + "/lower_" + Random.Range(1, 7));

        // upperIndex is reused for both sleeves so they match the upper garment, for example
        // upper_4 with sleeves_A_4.
        var upperIndex = Random.Range(1, 7);
        bodyAnimation.skeleton.SetAttachment("upper_clothes",
            themeName + "/5.Upper body " + genderString + "/upper_" + upperIndex);

        // One draw serves both shoes, so the pair always matches.
        var randomFoot = Random.Range(1, 7);
        bodyAnimation.skeleton.SetAttachment("left_shoe",
            themeName + "/8.Footgear " + genderString + "/footgear_" + randomFoot);
        bodyAnimation.skeleton.SetAttachment("right_shoe",
            themeName + "/8.Footgear " + genderString + "/footgear_" + randomFoot);

        bodyAnimation.skeleton.SetAttachment("left_sleeve",
            themeName + "/6.Sleeves " + genderString + "/sleeves_A_" + upperIndex);
        bodyAnimation.skeleton.SetAttachment("right_sleeve",
            themeName + "/6.Sleeves " + genderString + "/sleeves_A_" + upperIndex);

        if (GameManager.Instance.spineCharacterClothes != null) GameManager.Instance.spineCharacterClothes.RefreshClothes();
    }

    /// <summary>
    /// Looks up the children named FaceAnimation and BodyAnimation under the parent's own
    /// Transform, since GetComponentInChildren checks the parent object first, and toggles both
    /// renderers. If either child is absent, Find returns null and the .gameObject access throws.
    /// </summary>
    public static void EnableRenderersForCharacter(GameObject parent, bool enabled) {
        parent.GetComponentInChildren<Transform>().Find("FaceAnimation").gameObject.GetComponent<SkeletonAnimation>()
            .renderer.enabled = enabled;
        parent.GetComponentInChildren<Transform>().Find("BodyAnimation").gameObject.GetComponent<SkeletonAnimation>()
            .renderer.enabled = enabled;
    }
}
