// Stand-in for spine-unity's SkeletonDataAsset: skeleton JSON read once at its scale, with the animation mixes.
using System;
using Spine;
using UnityEngine;

public class SkeletonDataAsset : ScriptableObject {
    public AtlasAsset atlasAsset;
    public TextAsset skeletonJSON;
    public float scale = 1;
    public string[] fromAnimation = new string[0], toAnimation = new string[0];
    public float[] duration = new float[0];
    SkeletonData skeletonData;
    AnimationStateData stateData;

    /// <summary>
    /// The quiet flag is ignored, and missing JSON throws here, whereas spine-unity logs an error
    /// unless quiet and returns null.
    /// </summary>
    public SkeletonData GetSkeletonData(bool quiet) {
        if (skeletonData == null) {
            if (skeletonJSON == null) throw new Exception("SkeletonDataAsset " + name + ": no skeleton JSON");
            skeletonData = SkeletonJson.Read(skeletonJSON.text, atlasAsset == null ? null : atlasAsset.GetAtlas(), scale);
        }
        return skeletonData;
    }

    public AnimationStateData GetAnimationStateData() {
        if (stateData == null) {
            var d = new AnimationStateData(GetSkeletonData(false));
            for (int i = 0; i < fromAnimation.Length; i++) d.SetMix(fromAnimation[i], toAnimation[i], duration[i]);
            stateData = d;
        }
        return stateData;
    }
}
