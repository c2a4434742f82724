using UnityEngine;
using System.Collections;
using Vuforia;
public class CameraControl : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Touches over NGUI objects are ignored. The duration accumulates while any finger is down
        // and resets when none is.
        if (Input.touchCount > 0 && UICamera.hoveredObject == null)
        {
            touchduration += Time.deltaTime;

            touch = Input.GetTouch(0);

            // Only taps shorter than 0.2 s count.
            if (touch.phase == TouchPhase.Ended && touchduration < 0.2f)
                StartCoroutine("singleOrDouble");
        }
        else
        {
            touchduration = 0.0f;
        }


    }

    private float touchduration = 0.0f;
    Touch touch;

    IEnumerator singleOrDouble()
    {
        // Waits 0.3 s so a second tap can raise tapCount to 2. Only single taps refocus.
        yield return new WaitForSeconds(0.3f);
        if (touch.tapCount == 1)
            this.OnSingleTapped();
    }

    void OnSingleTapped()
    {
        TriggerAutoFocus();
    }

    void OnDoubleTapped()
    {
    }

    /// <summary>
    /// Enables continuous auto-focus and toggles between trigger auto focus and normal (continuous) auto focus when tapping
    /// </summary>
    public void TriggerAutoFocus()
    {
        Debuger.Log("执行对焦");
        StartCoroutine(TriggerAutoFocusAndEnableContinuousFocusIfSet());
    }

    IEnumerator TriggerAutoFocusAndEnableContinuousFocusIfSet()
    {
        // One-shot autofocus, then back to continuous focus after 1 s.
        CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_TRIGGERAUTO);
        yield return new WaitForSeconds(1);

        CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO);
    }
}
