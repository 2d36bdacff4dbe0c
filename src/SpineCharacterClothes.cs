/*
 * Reads which attachment each clothing slot of a character's face and body Spine skeletons
 * currently shows. It caches those names both in public fields and in slotNameToClothes. Awake
 * finds the two child skeletons by GameObject name and creates the dictionary, so RefreshClothes
 * must run after it. RefreshClothes then asks MainScreenManager to refresh its wardrobes when
 * MainScreen is the loaded scene.
 */
using UnityEngine;
using Spine;
using System;
using System.Collections.Generic;
using System.Linq;

public class SpineCharacterClothes : MonoBehaviour {
    
    public Theme.ThemeType themeType;
    public string backgroundThemeType;
    public int backgroundIndex;
    public string character;
    public SkeletonAnimation characterFaceAnimation;
    public SkeletonAnimation characterBodyAnimation;
    public string head_gear;
    public string face_acc;
    public string neck_acc;
    public string upper_clothes;
    public string left_sleeve;
    public string right_sleeve;
    public string waist_acc;
    public string lower_clothes;
    public string left_shoe;
    public string right_shoe;
	public Dictionary<string, string> slotNameToClothes;

    public void Awake()
    {
        // FirstOrDefault leaves the field null when no child is named exactly BodyAnimation or
        // FaceAnimation.
        characterBodyAnimation = GetComponentsInChildren<SkeletonAnimation>().FirstOrDefault(t => t.name == "BodyAnimation");
        characterFaceAnimation = GetComponentsInChildren<SkeletonAnimation>().FirstOrDefault(t => t.name == "FaceAnimation");

        slotNameToClothes = new Dictionary<string, string>();
    }

    public void RefreshClothes()
    {
        // Headgear and face accessory slots live on the face skeleton; all others come from the
        // body skeleton.
        head_gear = GetNameOfClothes(characterFaceAnimation, "head_gear");
        face_acc = GetNameOfClothes(characterFaceAnimation, "face_acc");
        neck_acc = GetNameOfClothes(characterBodyAnimation, "neck_acc");
        upper_clothes = GetNameOfClothes(characterBodyAnimation, "upper_clothes");
        left_sleeve = GetNameOfClothes(characterBodyAnimation, "left_sleeve");
        right_sleeve = GetNameOfClothes(characterBodyAnimation, "right_sleeve");
        waist_acc = GetNameOfClothes(characterBodyAnimation, "waist_acc");
        lower_clothes = GetNameOfClothes(characterBodyAnimation, "lower_clothes");
        left_shoe = GetNameOfClothes(characterBodyAnimation, "left_shoe");
        right_shoe = GetNameOfClothes(characterBodyAnimation, "right_shoe");

        if (Application.loadedLevelName.Equals("MainScreen")) {
            MainScreenManager.Instance.RefreshWardrobes();
        }
    }

    public string GetNameOfClothes(SkeletonAnimation skeletonAnimation, string slotName)
    {
        Slot slot = skeletonAnimation.skeleton.FindSlot(slotName);
        if (slot == null) {
            // A missing slot is only logged; the method carries on and reports the placeholder.
            Debug.LogError("Slot not found: " + slotName);
        }
        
        string cloth = "<empty>";
        
        if (slot != null && slot.Attachment != null) {
            cloth = slot.Attachment.Name;
        }

		// Each call overwrites the slot's entry, so the dictionary holds the latest read; for
		// example, left_shoe with no attachment maps to <empty>.
		slotNameToClothes[slotName] = cloth;

        return cloth;
    }
}
