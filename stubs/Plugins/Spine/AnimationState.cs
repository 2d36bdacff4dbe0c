// Stand-in for the Spine runtime: animation tracks advanced by game time, queued entries, completion events.
using System;
using System.Collections.Generic;

namespace Spine {
    // Mixes only blend poses, which this stand-in does not compute; SetMix checks the names.
    public class AnimationStateData {
        public SkeletonData SkeletonData { get; }
        public AnimationStateData(SkeletonData skeletonData) { SkeletonData = skeletonData; }
        public void SetMix(string fromName, string toName, float duration) { Find(fromName); Find(toName); }
        internal Animation Find(string name) {
            return SkeletonData.FindAnimation(name) ?? throw new ArgumentException("Animation not found: " + name);
        }
    }

    public class TrackEntry {
        internal Animation animation;
        internal bool loop;
        internal float time, delay;
        internal TrackEntry next;
        public event AnimationState.CompleteDelegate Complete;
        internal void OnComplete(AnimationState state, int trackIndex, int loopCount) {
            if (Complete != null) Complete(state, trackIndex, loopCount);
        }
    }

    public class AnimationState {
        public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);

        readonly AnimationStateData data;
        readonly List<TrackEntry> tracks = new List<TrackEntry>();
        public AnimationState(AnimationStateData data) { this.data = data; }

        public TrackEntry GetCurrent(int trackIndex) { return trackIndex < tracks.Count ? tracks[trackIndex] : null; }
        public void ClearTracks() { tracks.Clear(); }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop) {
            return SetAnimation(trackIndex, data.Find(animationName), loop);
        }

        public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop) {
            var e = new TrackEntry { animation = animation, loop = loop };
            Put(trackIndex, e);
            return e;
        }

        // Starts delay seconds after the end of the entry queued before it (one loop of a looping one),
        // or delay seconds from now on an empty track.
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay) {
            var e = new TrackEntry { animation = data.Find(animationName), loop = loop, delay = delay };
            TrackEntry last = GetCurrent(trackIndex);
            if (last == null) { e.time = -delay; Put(trackIndex, e); }
            else {
                while (last.next != null) last = last.next;
                last.next = e;
            }
            return e;
        }

        void Put(int trackIndex, TrackEntry e) {
            while (tracks.Count <= trackIndex) tracks.Add(null);
            tracks[trackIndex] = e;
        }

        // Fires Complete at the end of each loop; a non-looping entry that has ended leaves its track
        // to the next queued entry, or empty.
        public void Update(float delta) {
            for (int i = 0; i < tracks.Count; i++) {
                TrackEntry e = tracks[i];
                if (e == null) continue;
                float last = e.time, end = e.animation.Duration;
                e.time += delta;
                if (end > 0 && e.time >= 0) {
                    int done = last < 0 ? 0 : (int)(last / end), now = (int)(e.time / end);
                    if (!e.loop) { done = Math.Min(done, 1); now = Math.Min(now, 1); }
                    for (int n = done + 1; n <= now; n++) e.OnComplete(this, i, n);
                }
                if (GetCurrent(i) != e) continue;
                if (e.next != null) {
                    float over = e.time - end - e.next.delay;
                    if (over >= 0) { e.next.time = over; tracks[i] = e.next; }
                } else if (!e.loop && e.time >= end) tracks[i] = null;
            }
        }
    }
}
