// Stand-in for Spine's Unity component: a skeleton whose animation state advances every frame.
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        public Skeleton skeleton;
        public AnimationState state;
        public float timeScale = 1f;

        public string AnimationName
        {
            get
            {
                TrackEntry entry = state == null ? null : state.GetCurrent(0);
                return entry == null ? null : entry.Animation.name;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    state.ClearTrack(0);
                }
                else
                {
                    // Always loops; spine-unity's setter passes the component's loop field
                    // instead.
                    state.SetAnimation(0, value, true);
                }
            }
        }

        // Called by the host with the skeleton's placeholder data.
        public void Initialize(SkeletonData data)
        {
            skeleton = new Skeleton(data);
            state = new AnimationState(new AnimationStateData(data));
        }

        void Update()
        {
            if (state != null)
            {
                state.Update(Time.deltaTime * timeScale);
            }
        }
    }
}
