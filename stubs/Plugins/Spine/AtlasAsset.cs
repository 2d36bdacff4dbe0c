// Stand-in for spine-unity's AtlasAsset: the atlas text, each page drawn with the material of the same texture name.
using System;
using System.IO;
using Spine;
using UnityEngine;

public class AtlasAsset : ScriptableObject {
    public TextAsset atlasFile;
    public Material[] materials;
    Atlas atlas;

    public Atlas GetAtlas() {
        if (atlas != null) return atlas;
        var a = new Atlas(atlasFile.text);
        foreach (AtlasPage page in a.pages) {
            string texture = Path.GetFileNameWithoutExtension(page.name);
            Material m = Array.Find(materials, x => x != null && x.mainTexture != null && x.mainTexture.name == texture);
            if (m == null) throw new Exception("AtlasAsset: no material whose texture is " + texture);
            page.rendererObject = m;
            if (page.width == 0) { page.width = m.mainTexture.width; page.height = m.mainTexture.height; }
        }
        return atlas = a;
    }
}
