// Stands for the Spine runtime's animation state (Spine.AnimationState, Spine.TrackEntry): one entry per
// track; there is no skeleton data, so every animation has a placeholder length, after which a
// non-looping entry leaves its track.
using System.Collections.Generic;

namespace Spine
{
    public class TrackEntry
    {
        internal bool Loop;
        internal float TrackTime;
    }

    public class AnimationState
    {
        public const float PlaceholderLength = 1f;

        private readonly Dictionary<int, TrackEntry> _tracks = new Dictionary<int, TrackEntry>();

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var entry = new TrackEntry {Loop = loop};
            _tracks[trackIndex] = entry;
            return entry;
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            TrackEntry entry;
            return _tracks.TryGetValue(trackIndex, out entry) ? entry : null;
        }

        public void Update(float delta)
        {
            foreach (var track in new List<int>(_tracks.Keys))
            {
                var entry = _tracks[track];
                entry.TrackTime += delta;
                if (!entry.Loop && entry.TrackTime >= PlaceholderLength)
                {
                    _tracks.Remove(track);
                }
            }
        }
    }
}
