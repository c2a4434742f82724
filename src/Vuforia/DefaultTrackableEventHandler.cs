/*
 * Handles Vuforia tracking changes for one image target by showing or hiding its child renderers
 * and colliders and telling ARBodyMain which page appeared or disappeared. Start registers this
 * handler with the TrackableBehaviour on the same object. Two pages in the first and third books
 * show content under the ARPosSmoothing instance instead of their own children. Every other page
 * is shown only when RegisterSYVEREL.isAuth is true, except Page_1_Rabbit.
 */
using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// A custom handler that implements the ITrackableEventHandler interface.
    /// </summary>
    public class DefaultTrackableEventHandler : MonoBehaviour,
                                                ITrackableEventHandler
    {
        #region PRIVATE_MEMBER_VARIABLES
     
        /// <summary>
        /// Set in Start; if the object has no TrackableBehaviour, the handler is never registered
        /// and no events arrive.
        /// </summary>
        private TrackableBehaviour mTrackableBehaviour;
      
        #endregion // PRIVATE_MEMBER_VARIABLES
    
     	#region UNTIY_MONOBEHAVIOUR_METHODS
     
        void Start()
        {
            mTrackableBehaviour = GetComponent<TrackableBehaviour>();
            if (mTrackableBehaviour)
            {
                mTrackableBehaviour.RegisterTrackableEventHandler(this);
            }          
        }
     
        #endregion // UNTIY_MONOBEHAVIOUR_METHODS
        #region PUBLIC_METHODS
        
        /// <summary>
        /// Implementation of the ITrackableEventHandler function called when the
        /// tracking state changes.
        /// </summary>
        public void OnTrackableStateChanged(
                                        TrackableBehaviour.Status previousStatus,
                                        TrackableBehaviour.Status newStatus)
        {
            // DETECTED, TRACKED and EXTENDED_TRACKED all count as found; every other status takes
            // the lost branch.
            if (newStatus == TrackableBehaviour.Status.DETECTED ||
                newStatus == TrackableBehaviour.Status.TRACKED ||
                newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED)
            {
                Debuger.Log("你还没有权,----------------------------");
                // In photo mode, found events are ignored and content stays as it was, while lost
                // events still run.
                if(ARPageSceneUI.Instance.isPhoto)
                {
                    return;
                }

                // These pages skip the authorization check. With bookIndex on book 1, only
                // Page_4_Gecko goes to the smoothing object; with any other bookIndex, only
                // Page_1_WoodPecker does. For example, a woodpecker page found while bookIndex is
                // book 1 falls through to the normal path below.
                if(transform.parent.name == "ARBook_1_HandsAndFeet" || transform.parent.name == "ARBook_3_Mouth")
                {
                    if(ARBodyMain.Instance.bookIndex == "ARBook_1_HandsAndFeet")
                    {
                        if(transform.name == "Page_4_Gecko")
                        {
                            if(ARPosSmoothing.Instance != null)
                            {
                                // The true argument includes inactive children, and AppearPage
                                // receives the smoothing transform rather than this target's own
                                // transform.
                                Renderer[] rendererComponents = ARPosSmoothing.Instance.transform.GetComponentsInChildren<Renderer>(true);
                                Collider[] colliderComponents = ARPosSmoothing.Instance.transform.GetComponentsInChildren<Collider>(true);

                                // Enable rendering:
                                foreach (Renderer component in rendererComponents)
                                {
                                    component.enabled = true;
                                }
                                
                                // Enable colliders:
                                foreach (Collider component in colliderComponents)
                                {
                                    component.enabled = true;
                                }

                                ARBodyMain.Instance.AppearPage(ARPosSmoothing.Instance.transform);
                            }
                            // Returns even when ARPosSmoothing.Instance is null, so this target's
                            // own children are never enabled on this path.
                            return;
                        }                       
                    }
                    else if(transform.name == "Page_1_WoodPecker")
                    {
                        if(ARPosSmoothing.Instance != null)
                        {
                            Renderer[] rendererComponents = ARPosSmoothing.Instance.transform.GetComponentsInChildren<Renderer>(true);
                            Collider[] colliderComponents = ARPosSmoothing.Instance.transform.GetComponentsInChildren<Collider>(true);
    
                            // Enable rendering:
                            foreach (Renderer component in rendererComponents)
                            {
                                component.enabled = true;
                            }
                            
                            // Enable colliders:
                            foreach (Collider component in colliderComponents)
                            {
                                component.enabled = true;
                            }

                            ARBodyMain.Instance.AppearPage(ARPosSmoothing.Instance.transform);
                        }
                        return;
                    }
                }

                // On an unauthorized device, every page except Page_1_Rabbit opens the ToAuthPage
                // panel instead of showing content.
                if(!RegisterSYVEREL.isAuth && gameObject.name != "Page_1_Rabbit")
                {
                    // The panel is found by name under the object named UI Root each time this
                    // event fires.
                    GameObject.Find("UI Root").transform.FindChild("ToAuthPage").gameObject.SetActive(true);
                    return;
                }

                // Content is enabled first, then ARBodyMain is told this transform appeared; the
                // null check lets the target still show content in scenes without ARBodyMain.
                OnTrackingFound();
                if(ARBodyMain.Instance != null)
                {
                    ARBodyMain.Instance.AppearPage(transform);
                }
            }
            else
            {
                // The lost branch matches both special names under either book, whatever bookIndex
                // is, so losing either page hides the smoothing content.
                if(transform.parent.name == "ARBook_1_HandsAndFeet" || transform.parent.name == "ARBook_3_Mouth")
                {
                    if(transform.name == "Page_4_Gecko" || transform.name == "Page_1_WoodPecker")
                    {
                        if(ARPosSmoothing.Instance != null)
                        {
                            Renderer[] rendererComponents = ARPosSmoothing.Instance.transform.GetComponentsInChildren<Renderer>(true);
                            Collider[] colliderComponents = ARPosSmoothing.Instance.transform.GetComponentsInChildren<Collider>(true);
                            
                            // Disable rendering:
                            foreach (Renderer component in rendererComponents)
                            {
                                component.enabled = false;
                            }
                            
                            // Disable colliders:
                            foreach (Collider component in colliderComponents)
                            {
                                component.enabled = false;
                            }
                        }

                        // This target's own children are not disabled on this path.
                        ARBodyMain.Instance.DisappearPage();
                        return;
                    }
                }

                OnTrackingLost();
                if(ARBodyMain.Instance != null)
                {
                    ARBodyMain.Instance.DisappearPage();
                }
            }
        }
        
        #endregion // PUBLIC_METHODS

        #region PRIVATE_METHODS


        /// <summary>
        /// The true argument includes components on inactive children, so those are enabled as
        /// well.
        /// </summary>
        private void OnTrackingFound()
        {
            Debuger.Log(gameObject.name);
            Renderer[] rendererComponents = GetComponentsInChildren<Renderer>(true);
            Collider[] colliderComponents = GetComponentsInChildren<Collider>(true);

            // Enable rendering:
            foreach (Renderer component in rendererComponents)
            {
                component.enabled = true;
            }
            
            // Enable colliders:
            foreach (Collider component in colliderComponents)
            {
                component.enabled = true;
            }
        }
    
        
        private void OnTrackingLost()
        {
            Renderer[] rendererComponents = GetComponentsInChildren<Renderer>(true);
            Collider[] colliderComponents = GetComponentsInChildren<Collider>(true);
            
            // Disable rendering:
            foreach (Renderer component in rendererComponents)
            {
                component.enabled = false;
            }
            
            // Disable colliders:
            foreach (Collider component in colliderComponents)
            {
                component.enabled = false;
            }

            // mTrackableBehaviour is set by the time this runs, because events arrive only after
            // Start has registered the handler.
            Debuger.Log("Trackable " + mTrackableBehaviour.TrackableName + " lost");
        }
        
        #endregion // PRIVATE_METHODS
    }
}
