// Stand-in for Vuforia's camera device: remembers the focus mode and whether the AR camera runs.
using UnityEngine;

namespace Vuforia
{
    public class CameraDevice
    {
        public enum FocusMode
        {
            FOCUS_MODE_NORMAL,
            FOCUS_MODE_TRIGGERAUTO,
            FOCUS_MODE_CONTINUOUSAUTO
        }

        public static CameraDevice Instance { get; } = new CameraDevice();

        public FocusMode Mode { get; private set; }
        public bool IsStarted { get; private set; } = true;

        /// <summary>
        /// This always returns true and only logs, whereas Vuforia returns false when the camera
        /// does not support the mode.
        /// </summary>
        public bool SetFocusMode(FocusMode mode)
        {
            Mode = mode;
            Debug.Log("Vuforia focus " + mode);
            return true;
        }

        public bool Start()
        {
            IsStarted = true;
            Debug.Log("Vuforia camera started");
            return true;
        }

        public bool Stop()
        {
            IsStarted = false;
            Debug.Log("Vuforia camera stopped");
            return true;
        }
    }
}
