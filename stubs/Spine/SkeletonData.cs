// Stand-in for Spine's skeleton data: animations with durations and events, filled in by the host.
using System.Collections.Generic;

namespace Spine
{
    public class SkeletonData
    {
        public List<Animation> animations = new List<Animation>();

        public Animation FindAnimation(string animationName)
        {
            // A null name gives null here; spine-csharp throws ArgumentNullException.
            foreach (Animation animation in animations)
            {
                if (animation.name == animationName)
                {
                    return animation;
                }
            }
            return null;
        }
    }

    public class Animation
    {
        public string name;
        public float duration;
        public List<Event> events = new List<Event>();

        public Animation(string name, float duration)
        {
            this.name = name;
            this.duration = duration;
        }
    }

    public class EventData
    {
        public string Name { get; private set; }

        public EventData(string name)
        {
            Name = name;
        }
    }

    public class Event
    {
        public float Time { get; private set; }
        public EventData Data { get; private set; }

        public Event(float time, EventData data)
        {
            Time = time;
            Data = data;
        }
    }

    public class Skeleton
    {
        public SkeletonData data;
        public string Skin { get; private set; }

        public Skeleton(SkeletonData data)
        {
            this.data = data;
        }

        public void SetSkin(string skinName)
        {
            // Stores any name; spine-csharp throws for a skin its data lacks.
            Skin = skinName;
        }
    }
}
