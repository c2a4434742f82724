// Stand-in for NGUI's UI camera: the UI camera, the object under the pointer, and message delivery.
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public static Camera currentCamera;
    public static GameObject hoveredObject;

    public static bool isOverUI
    {
        get { return hoveredObject != null; }
    }

    void Awake()
    {
        if (currentCamera == null)
        {
            currentCamera = GetComponent<Camera>();
        }
    }

    // The host delivers a press as OnPress(true), OnPress(false), then OnClick, with hoveredObject set.
    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (go != null)
        {
            go.SendMessage(funcName, obj);
        }
    }
}
