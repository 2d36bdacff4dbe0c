// Stand-in for the Spine runtime: skeleton data read from Spine JSON, skins, slots, bones, region attachments.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace Spine {
    public class SkeletonData {
        internal List<BoneData> bones = new List<BoneData>();
        internal List<SlotData> slots = new List<SlotData>();
        internal Skin defaultSkin;
        public List<Skin> Skins { get; } = new List<Skin>();
        public List<Animation> Animations { get; } = new List<Animation>();
        public Skin FindSkin(string name) { return Skins.Find(s => s.name == name); }
        public int FindSlotIndex(string name) { return slots.FindIndex(s => s.name == name); }
        public Animation FindAnimation(string name) { return Animations.Find(a => a.Name == name); }
    }

    internal class BoneData { internal string name; internal BoneData parent; internal float x, y, rotation; }
    internal class SlotData { internal string name, attachmentName; internal BoneData bone; }

    public class Animation {
        public string Name { get; }
        public float Duration { get; }
        public Animation(string name, float duration) { Name = name; Duration = duration; }
    }

    public class Skin {
        internal string name;
        readonly Dictionary<(int, string), Attachment> attachments = new Dictionary<(int, string), Attachment>();
        public Skin(string name) { this.name = name; }
        public string Name { get { return name; } }
        public void AddAttachment(int slotIndex, string name, Attachment attachment) { attachments[(slotIndex, name)] = attachment; }
        public Attachment GetAttachment(int slotIndex, string name) {
            Attachment a;
            return attachments.TryGetValue((slotIndex, name), out a) ? a : null;
        }
    }

    public class Attachment {
        public string Name { get; }
        public Attachment(string name) { Name = name; }
    }

    public class RegionAttachment : Attachment {
        internal float x, y, rotation, scaleX = 1, scaleY = 1, width, height;
        internal float[] uvs = new float[8];
        public RegionAttachment(string name) : base(name) { }
        public float ScaleX { get { return scaleX; } }
        /// <summary>
        /// Only alpha is kept for the colour here, whereas the Spine runtime's RegionAttachment
        /// also has R, G and B.
        /// </summary>
        public float A { get; set; } = 1;
        public object RendererObject { get; private set; }

        // uvs in bottom-left texture coordinates, corners in the order bottom-left, top-left, top-right, bottom-right.
        internal void SetRegion(AtlasRegion r) {
            AtlasPage p = r.page;
            int w = r.rotate ? r.height : r.width, h = r.rotate ? r.width : r.height;
            float u = (float)r.x / p.width, u2 = (float)(r.x + w) / p.width;
            float v = 1 - (float)r.y / p.height, v2 = 1 - (float)(r.y + h) / p.height;
            uvs = new[] { u, v2, u, v, u2, v, u2, v2 };
            RendererObject = r;
        }

        // The four corners (bottom-left, top-left, top-right, bottom-right) on the bone, offset by (x, y).
        public void ComputeWorldVertices(float x, float y, Bone bone, float[] worldVertices) {
            float rad = rotation * MathF.PI / 180, c = MathF.Cos(rad), s = MathF.Sin(rad);
            float hw = width * scaleX / 2, hh = height * scaleY / 2;
            float[] cx = { -hw, -hw, hw, hw }, cy = { -hh, hh, hh, -hh };
            for (int i = 0; i < 4; i++) {
                float px = this.x + cx[i] * c - cy[i] * s, py = this.y + cx[i] * s + cy[i] * c;
                worldVertices[2 * i] = x + bone.worldX + px * bone.m00 + py * bone.m01;
                worldVertices[2 * i + 1] = y + bone.worldY + px * bone.m10 + py * bone.m11;
            }
        }
    }

    public class Bone {
        internal BoneData data;
        internal Bone parent;
        internal float worldX, worldY, worldRotation, m00, m01, m10, m11;
        public float Rotation { get { return data.rotation; } }

        /// <summary>
        /// Only translation and rotation go into the matrix here, and bone scale and shear are
        /// never read from the JSON, whereas the Spine runtime's bones also apply scaleX, scaleY
        /// and shear.
        /// </summary>
        internal void UpdateWorldTransform() {
            worldX = data.x; worldY = data.y; worldRotation = data.rotation;
            if (parent != null) {
                worldX = parent.worldX + data.x * parent.m00 + data.y * parent.m01;
                worldY = parent.worldY + data.x * parent.m10 + data.y * parent.m11;
                worldRotation += parent.worldRotation;
            }
            float rad = worldRotation * MathF.PI / 180;
            m00 = m11 = MathF.Cos(rad); m10 = MathF.Sin(rad); m01 = -m10;
        }
    }

    public class Slot {
        internal SlotData data;
        internal Bone bone;
        public Bone Bone { get { return bone; } }
        public Attachment Attachment { get; set; }
    }

    // Bones stay in the setup pose: animations here only take time, they do not move bones.
    public class Skeleton {
        internal SkeletonData data;
        internal List<Bone> bones = new List<Bone>();
        internal List<Slot> slots = new List<Slot>();
        internal Skin skin;
        internal float x, y;
        public float A { get; set; } = 1;

        public Skeleton(SkeletonData data) {
            this.data = data;
            foreach (BoneData bd in data.bones) {
                // World transforms are computed once here, from the setup values, whereas the
                // Spine runtime recomputes them whenever Skeleton.UpdateWorldTransform is called,
                // a method this Skeleton lacks.
                var b = new Bone { data = bd, parent = bd.parent == null ? null : bones[data.bones.IndexOf(bd.parent)] };
                b.UpdateWorldTransform();
                bones.Add(b);
            }
            foreach (SlotData sd in data.slots) slots.Add(new Slot { data = sd, bone = bones[data.bones.IndexOf(sd.bone)] });
            SetSlotsToSetupPose();
        }

        public Slot FindSlot(string slotName) { return slots.Find(s => s.data.name == slotName); }

        public void SetSkin(string skinName) {
            SetSkin(data.FindSkin(skinName) ?? throw new ArgumentException("Skin not found: " + skinName));
        }

        // Slots holding an attachment that the new skin also has take the new skin's one; with no skin before,
        // the setup attachments come from the new skin.
        public void SetSkin(Skin newSkin) {
            for (int i = 0; i < slots.Count; i++) {
                string name = slots[i].Attachment != null ? slots[i].Attachment.Name : skin == null ? slots[i].data.attachmentName : null;
                Attachment a = name == null || newSkin == null ? null : newSkin.GetAttachment(i, name);
                if (a != null) slots[i].Attachment = a;
            }
            skin = newSkin;
        }

        public void SetSlotsToSetupPose() {
            for (int i = 0; i < slots.Count; i++) {
                string name = slots[i].data.attachmentName;
                slots[i].Attachment = name == null ? null : GetAttachment(i, name);
            }
        }

        public Attachment GetAttachment(int slotIndex, string attachmentName) {
            Attachment a = skin == null ? null : skin.GetAttachment(slotIndex, attachmentName);
            return a ?? (data.defaultSkin == null ? null : data.defaultSkin.GetAttachment(slotIndex, attachmentName));
        }

        public void SetAttachment(string slotName, string attachmentName) {
            int i = data.FindSlotIndex(slotName);
            if (i < 0) throw new ArgumentException("Slot not found: " + slotName);
            Attachment a = null;
            if (attachmentName != null && (a = GetAttachment(i, attachmentName)) == null)
                throw new ArgumentException("Attachment not found: " + attachmentName + ", for slot: " + slotName);
            slots[i].Attachment = a;
        }
    }

    /// <summary>
    /// This class is empty here, whereas the Spine runtime's SkeletonBounds collects the
    /// bounding-box polygons of a skeleton's attachments.
    /// </summary>
    public class SkeletonBounds { }

    // Reads bones, slots, skins (file order) with region attachments, and each animation's length
    // (its latest keyframe time). A region attachment without width/height takes its atlas region's size.
    internal static class SkeletonJson {
        internal static SkeletonData Read(string json, Atlas atlas, float scale) {
            var d = new SkeletonData();
            using (JsonDocument doc = JsonDocument.Parse(json)) {
                JsonElement root = doc.RootElement, e;
                foreach (JsonElement b in root.GetProperty("bones").EnumerateArray()) {
                    string p = Str(b, "parent");
                    d.bones.Add(new BoneData {
                        name = Str(b, "name"), x = Num(b, "x", 0) * scale, y = Num(b, "y", 0) * scale, rotation = Num(b, "rotation", 0),
                        parent = p == null ? null : d.bones.Find(x => x.name == p) ?? throw new Exception("Parent bone not found: " + p)
                    });
                }
                if (root.TryGetProperty("slots", out e))
                    foreach (JsonElement s in e.EnumerateArray()) {
                        string bone = Str(s, "bone");
                        d.slots.Add(new SlotData {
                            name = Str(s, "name"), attachmentName = Str(s, "attachment"),
                            bone = d.bones.Find(x => x.name == bone) ?? throw new Exception("Slot bone not found: " + bone)
                        });
                    }
                if (root.TryGetProperty("skins", out e))
                    foreach (JsonProperty sk in e.EnumerateObject()) {
                        var skin = new Skin(sk.Name);
                        foreach (JsonProperty sl in sk.Value.EnumerateObject()) {
                            int i = d.FindSlotIndex(sl.Name);
                            if (i < 0) throw new Exception("Skin " + sk.Name + ": slot not found: " + sl.Name);
                            // Every attachment becomes a region attachment here, whatever its
                            // type, whereas the Spine runtime also reads mesh, bounding-box and
                            // other attachment types.
                            foreach (JsonProperty a in sl.Value.EnumerateObject()) skin.AddAttachment(i, a.Name, Region(a, atlas, scale));
                        }
                        d.Skins.Add(skin);
                        if (skin.name == "default") d.defaultSkin = skin;
                    }
                if (root.TryGetProperty("animations", out e))
                    foreach (JsonProperty a in e.EnumerateObject()) d.Animations.Add(new Animation(a.Name, LastTime(a.Value)));
            }
            return d;
        }

        static RegionAttachment Region(JsonProperty p, Atlas atlas, float scale) {
            JsonElement v = p.Value;
            string path = Str(v, "path") ?? p.Name;
            AtlasRegion r = (atlas == null ? null : atlas.FindRegion(path)) ?? throw new Exception("Region not found in atlas: " + path + " (attachment " + p.Name + ")");
            var a = new RegionAttachment(p.Name) {
                x = Num(v, "x", 0) * scale, y = Num(v, "y", 0) * scale, rotation = Num(v, "rotation", 0),
                scaleX = Num(v, "scaleX", 1), scaleY = Num(v, "scaleY", 1),
                width = Num(v, "width", r.width) * scale, height = Num(v, "height", r.height) * scale
            };
            a.SetRegion(r);
            return a;
        }

        static float LastTime(JsonElement e) {
            float t = 0;
            if (e.ValueKind == JsonValueKind.Object)
                foreach (JsonProperty p in e.EnumerateObject())
                    t = Math.Max(t, p.Name == "time" && p.Value.ValueKind == JsonValueKind.Number ? p.Value.GetSingle() : LastTime(p.Value));
            else if (e.ValueKind == JsonValueKind.Array)
                foreach (JsonElement x in e.EnumerateArray()) t = Math.Max(t, LastTime(x));
            return t;
        }

        static string Str(JsonElement e, string name) { JsonElement v; return e.TryGetProperty(name, out v) ? v.GetString() : null; }
        static float Num(JsonElement e, string name, float def) { JsonElement v; return e.TryGetProperty(name, out v) ? v.GetSingle() : def; }
    }
}
