// Stand-in for Vuforia's trackables: an image target whose tracker reports reach its event handlers.
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
    public interface ITrackableEventHandler
    {
        void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
    }

    public class TrackableBehaviour : MonoBehaviour
    {
        public enum Status
        {
            NOT_FOUND,
            UNKNOWN,
            UNDEFINED,
            DETECTED,
            TRACKED,
            EXTENDED_TRACKED
        }

        readonly List<ITrackableEventHandler> handlers = new List<ITrackableEventHandler>();
        string trackableName;

        public Status CurrentStatus { get; private set; }

        public string TrackableName
        {
            get { return string.IsNullOrEmpty(trackableName) ? gameObject.name : trackableName; }
            set { trackableName = value; }
        }

        public void RegisterTrackableEventHandler(ITrackableEventHandler handler)
        {
            handlers.Add(handler);
        }

        // Called by the host as the tracker: remembers the status and tells every handler.
        public void OnTrackerUpdate(Status newStatus)
        {
            // This stub tells handlers on every call, even when the status is unchanged; Vuforia
            // calls them only when it changes.
            Status previous = CurrentStatus;
            CurrentStatus = newStatus;
            foreach (ITrackableEventHandler handler in handlers.ToArray())
            {
                handler.OnTrackableStateChanged(previous, newStatus);
            }
        }
    }

    public abstract class CylinderTargetAbstractBehaviour : TrackableBehaviour
    {
    }
}
