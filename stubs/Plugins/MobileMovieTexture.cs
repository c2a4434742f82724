// Stand-in for the MobileMovieTexture video plug-in: plays for `length` seconds of simulated time.
using UnityEngine;

namespace MMT
{
    public delegate void OnFinished(MobileMovieTexture sender);

    public class MobileMovieTexture : MonoBehaviour
    {
        public string Path;
        public float length = 10;
        public event OnFinished onFinished;

        private bool playing;
        private bool paused;
        private float position;

        public bool IsPlaying
        {
            get { return playing && !paused; }
        }

        public bool Pause
        {
            get { return paused; }
            set
            {
                if (paused == value)
                {
                    return;
                }
                paused = value;
                if (playing)
                {
                    Debug.Log("Movie " + Path + (paused ? " pause" : " play"));
                }
            }
        }

        public void Play()
        {
            playing = true;
            paused = false;
            position = 0;
            Debug.Log("Movie " + Path + " play");
        }

        public void Stop()
        {
            playing = false;
            paused = false;
            position = 0;
            Debug.Log("Movie " + Path + " stop");
        }

        private void Update()
        {
            if (!IsPlaying)
            {
                return;
            }
            // No video is decoded in this stub: the clip ends after length seconds of game time,
            // not at the end of the file at Path.
            position += Time.deltaTime;
            if (position >= length - 0.0001f)
            {
                playing = false;
                position = 0;
                Debug.Log("Movie " + Path + " finished");
                if (onFinished != null)
                {
                    onFinished(this);
                }
            }
        }
    }
}
