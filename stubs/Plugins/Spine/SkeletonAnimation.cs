// Stand-in for spine-unity's SkeletonAnimation: a skeleton and its animation state on a MeshRenderer.
using System;
using System.Text;
using Spine;
using UnityEngine;

public class SkeletonAnimation : MonoBehaviour {
    public SkeletonDataAsset skeletonDataAsset;
    public string initialSkinName;
    public bool loop;
    [NonSerialized] public Skeleton skeleton;
    [NonSerialized] public Spine.AnimationState state;

    void Awake() {
        if (GetComponent<MeshRenderer>() == null) gameObject.AddComponent<MeshRenderer>();
        Reset();
    }

    public virtual void Reset() {
        if (skeletonDataAsset == null) return;
        skeleton = new Skeleton(skeletonDataAsset.GetSkeletonData(false));
        if (!string.IsNullOrEmpty(initialSkinName) && initialSkinName != "default") skeleton.SetSkin(initialSkinName);
        state = new Spine.AnimationState(skeletonDataAsset.GetAnimationStateData());
        Show();
    }

    void Update() {
        if (skeleton == null) return;
        state.Update(Time.deltaTime);
        Show();
    }

    // The renderer's bounds enclose the attachments shown (skeleton units are local units of the transform),
    // its text names the skin and the attachment of each slot, its alpha is the skeleton's.
    void Show() {
        Renderer r = renderer;
        var text = new StringBuilder("skin " + (skeleton.skin == null ? "default" : skeleton.skin.name) + ":");
        var v = new float[8];
        Bounds b = new Bounds(transform.position, Vector3.zero);
        bool any = false;
        foreach (Slot slot in skeleton.slots) {
            var a = slot.Attachment as RegionAttachment;
            if (a == null || a.A <= 0) continue;
            text.Append(" " + slot.data.name + "=" + a.Name);
            a.ComputeWorldVertices(skeleton.x, skeleton.y, slot.bone, v);
            for (int i = 0; i < 8; i += 2) {
                Vector3 p = transform.TransformPoint(new Vector3(v[i], v[i + 1], 0));
                if (any) b.Encapsulate(p); else b = new Bounds(p, Vector3.zero);
                any = true;
            }
        }
        r.bounds = b;
        r.shows = text.ToString();
        Color c = r.color;
        c.a = skeleton.A;
        r.color = c;
    }
}
