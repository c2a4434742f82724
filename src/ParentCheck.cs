using UnityEngine;
using System.Collections;

public class ParentCheck : MonoBehaviour
{
    /// <summary>
    /// 创建测试实例
    /// </summary>
    /// <returns></returns>
    static ParentCheck CreateInstance(string _instanceName = "")
    {
        ParentCheck instance;
        GameObject go;

        go = new GameObject(_instanceName);
        go.AddComponent<ParentCheck>();
        instance = go.GetComponent<ParentCheck>();

        return instance;
    }
    /// <summary>
    /// 添加家长验证按钮触发
    /// </summary>
    /// <param name="_btn"></param>
    public static void AddButtonLis(object _btn)
    {
        // _btn must be a GameObject. Anything else leaves g null and throws on GetComponent.
        GameObject g = _btn as GameObject;
        BoxCollider bc = g.GetComponent<BoxCollider>();

        if (bc == null)
        {
            Debug.LogError("    请检测按钮是否拥有触发器");
            return;
        }

        UIEventListener.Get(g).onPress += OnClickEvent;
    }

    /// <summary>
    /// 计数按钮，触发计数过程函数
    /// </summary>
    /// <param name="_btn"></param>
    static void OnClickEvent(GameObject _btn, bool isPressed)
    {
        // Timing starts at the press; the release ends it in TestClickType.
        if (!isPressed)
        {
            return;
        }
        ParentCheck instance = CreateInstance(string.Empty);
        instance.StartCoroutine(instance.TestClickType(_btn, instance.gameObject));
    }
    /// <summary>
    /// 计数点击计时过程,当判断按下 3s以上，或持续按下认为是成功结果，否则为 失败
    /// </summary>
    IEnumerator TestClickType(GameObject _btn, GameObject _instance)
    {
        // Skips the frame of the press itself.
        yield return null;
        float _time = 0;

        while (true)
        {
            yield return 0;
            _time += Time.deltaTime;

            // Time runs from the frame after the press to the mouse-up. Holding 3 s or more
            // succeeds.
            if (Input.GetMouseButtonUp(0))//鼠标抬起，停止计时
            {
                // The handler is removed after the first timing whatever the result, so the button
                // checks only once.
                UIEventListener.Get(_btn).onPress -= OnClickEvent;

                if (_time >= 3.0f)
                {
                    Debug.Log("验证成功");
                }
                else if (_time < 3.0f)
                {
                    Debug.Log("请长按解锁");
                }

                Destroy(_instance);
                break;
            }
        }
    }
}
