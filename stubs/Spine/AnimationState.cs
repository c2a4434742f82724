// Stand-in for Spine's animation state: tracks that play animations in time and raise their events.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Spine
{
    public delegate void EventDelegate(AnimationState state, int trackIndex, Event e);

    public class AnimationStateData
    {
        public SkeletonData skeletonData;

        public AnimationStateData(SkeletonData skeletonData)
        {
            this.skeletonData = skeletonData;
        }
    }

    public class TrackEntry
    {
        public Animation Animation { get; internal set; }
        public bool Loop { get; internal set; }
        public float Time { get; internal set; }
        internal bool started;

        public event EventDelegate Event;

        internal void Raise(AnimationState state, int trackIndex, Event e)
        {
            if (Event != null)
            {
                Event(state, trackIndex, e);
            }
        }
    }

    public class AnimationState
    {
        readonly List<TrackEntry> tracks = new List<TrackEntry>();

        public AnimationStateData Data { get; private set; }

        public event EventDelegate Event;

        public AnimationState(AnimationStateData data)
        {
            Data = data;
        }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            Animation animation = Data.skeletonData.FindAnimation(animationName);
            if (animation == null)
            {
                throw new ArgumentException("Animation not found: " + animationName, "animationName");
            }
            while (tracks.Count <= trackIndex)
            {
                tracks.Add(null);
            }
            TrackEntry entry = new TrackEntry { Animation = animation, Loop = loop };
            tracks[trackIndex] = entry;
            return entry;
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex < tracks.Count ? tracks[trackIndex] : null;
        }

        public void ClearTrack(int trackIndex)
        {
            if (trackIndex < tracks.Count)
            {
                tracks[trackIndex] = null;
            }
        }

        // Advances every track by delta seconds; a non-looping entry stops at its end and stays current.
        public void Update(float delta)
        {
            // User events are raised here in Update; spine-csharp raises them when the state is
            // applied to a skeleton, and this stub has no Apply.
            for (int i = 0; i < tracks.Count; i++)
            {
                TrackEntry entry = tracks[i];
                if (entry == null)
                {
                    continue;
                }
                float from = entry.Time;
                float duration = entry.Animation.duration;
                bool looping = entry.Loop && duration > 0f;
                // A non-looping entry's time stops at the duration; Spine's track time keeps
                // growing past the end.
                float to = looping ? from + delta : Math.Min(from + delta, duration);
                bool first = !entry.started;
                entry.started = true;
                entry.Time = to;
                foreach (Event e in Due(entry.Animation, looping, from, to, first))
                {
                    if (GetCurrent(i) != entry)
                    {
                        break;
                    }
                    entry.Raise(this, i, e);
                    if (Event != null)
                    {
                        Event(this, i, e);
                    }
                }
            }
        }

        // Events whose time (each loop) falls in (from, to], or [from, to] on the entry's first update.
        static List<Event> Due(Animation animation, bool looping, float from, float to, bool first)
        {
            List<KeyValuePair<float, Event>> due = new List<KeyValuePair<float, Event>>();
            foreach (Event e in animation.events)
            {
                float period = animation.duration;
                int loop = looping ? Math.Max(0, (int)Math.Floor((from - e.Time) / period)) : 0;
                for (float at = e.Time + loop * period; at <= to; loop++, at = e.Time + loop * period)
                {
                    if (at > from || (first && at == from))
                    {
                        due.Add(new KeyValuePair<float, Event>(at, e));
                    }
                    if (!looping)
                    {
                        break;
                    }
                }
            }
            return due.OrderBy(pair => pair.Key).Select(pair => pair.Value).ToList();
        }
    }
}
