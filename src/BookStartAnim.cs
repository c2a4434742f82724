/*
 * Starting 3 s after Start and every 3 s after that, switches the Spine animation to the idle one,
 * or back to animName when idle is already playing.
 */
using Spine.Unity;
using UnityEngine;

public class BookStartAnim : MonoBehaviour {

    public string animName;
    public string animIdleName;
    
    // Use this for initialization
    void Start()
    {
        InvokeRepeating("LoopAnim", 3, 3);
    }

    private void LoopAnim()
    {
        if(transform.GetComponent<SkeletonAnimation>().AnimationName != animIdleName)
            transform.GetComponent<SkeletonAnimation>().AnimationName = animIdleName;
        else
            transform.GetComponent<SkeletonAnimation>().AnimationName = animName;
    }
}
