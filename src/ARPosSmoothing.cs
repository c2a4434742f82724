/*
 * Each frame, makes this object follow Obj's local position and rotation, but only on the axes
 * where the difference exceeds a threshold, so small jitter in the tracked pose is ignored while
 * larger moves snap straight to the new value.
 */
using UnityEngine;
using Vuforia;

public class ARPosSmoothing : MonoBehaviour {

    /// <summary>
    /// Set in Awake; if several instances exist, the last one to wake is kept.
    /// </summary>
    public static ARPosSmoothing Instance;
    public Transform Obj;

    //精度值 mm
    private float posValue = 3;

    //角度
    private float eulerAnglesValue = 2.5f;

    void Awake()
    {
        Instance = this;
    }
    void Start()
    {
        CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO);
    }
	// Update is called once per frame
	void Update () {
        PosSmoothing();
    }

    public void ResetObj()
    {
    }

    /// <summary>
    /// 坐标修正
    /// </summary>
    private void PosSmoothing()
    {
        Vector3 v;
        // Each axis is tested on its own. For example, with posValue 3, a target x of 10 against a
        // current x of 8 keeps 8, while 12 against 8 jumps to 12.
        if (Mathf.Abs(Obj.localPosition.x - transform.localPosition.x) > posValue)
            v.x = Obj.localPosition.x;
        else v.x = transform.localPosition.x;
        if (Mathf.Abs(Obj.localPosition.y - transform.localPosition.y) > posValue)
            v.y = Obj.localPosition.y;
        else v.y = transform.localPosition.y;
        if (Mathf.Abs(Obj.localPosition.z - transform.localPosition.z) > posValue)
            v.z = Obj.localPosition.z;
        else v.z = transform.localPosition.z;
        transform.localPosition = v;

        Vector3 vv;
        // Rotation uses the same per-axis rule, comparing degrees against eulerAnglesValue.
        if (Mathf.Abs(Obj.localEulerAngles.x - transform.localEulerAngles.x) > eulerAnglesValue)
            vv.x = Obj.localEulerAngles.x;
        else vv.x = transform.localEulerAngles.x;
        if (Mathf.Abs(Obj.localEulerAngles.y - transform.localEulerAngles.y) > eulerAnglesValue)
            vv.y = Obj.localEulerAngles.y;
        else vv.y = transform.localEulerAngles.y;
        if (Mathf.Abs(Obj.localEulerAngles.z - transform.localEulerAngles.z) > eulerAnglesValue)
            vv.z = Obj.localEulerAngles.z;
        else vv.z = transform.localEulerAngles.z;
        transform.localEulerAngles = vv;
    }
}
