/*
 * Runs a tutorial hint in which a pointer steps through PromptData entries. Each step waits,
 * tweens the pointer to a position, may pulse the Hola object, and fires callbacks at its start
 * and end. NovicePrompt shows itself 1.5 seconds after Awake and is destroyed at 4 seconds.
 * CShowPrompt activates it and starts ShowPrompt, which raises promptEndDelegate and sets
 * canControl after the last step.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class PromptData
{
    public Vector3 toPosition;
    public float time;
    public float waitTime;
    public bool canShowHola = true;
    public bool canShowPrompt = true;
    [HideInInspector]
    public GameObject obj;
    public delegate void PromptDelegate();
    public event PromptDelegate promptDelegate;//事件类型

    public delegate void PromptDelegateOnGO(GameObject obj);
    public event PromptDelegateOnGO promptDelegateOnGO;//事件类型

    public delegate void PromptDelegateBegin();
    public event PromptDelegateBegin promptDelegateBegin;//事件类型
    /// <summary>
    /// Fires both end-of-step events; the GameObject variant gets obj, which the Inspector does not
    /// show.
    /// </summary>
    public void RunDelegate()
    {
        if (promptDelegate != null)
            promptDelegate();

        if (promptDelegateOnGO != null)
            promptDelegateOnGO(obj);
    }
    public void RunDelegateBegin()
    {
        if (promptDelegateBegin != null)
            promptDelegateBegin();
            
    }

}

public class NovicePrompt : MonoBehaviour
{
    # region 单例

    public static NovicePrompt Instance = null;

    /// <summary>
    /// 委托，事件：在手移动到相应的位置播放完毕之后执行某个方法
    /// </summary>
    public delegate void PromptEndDelegate();
    public event PromptEndDelegate promptEndDelegate;//事件类型

    void Awake()
    {
        Instance = this;
        // Start hides the object and Show brings it back after 1.5 seconds; the destroy at 4
        // seconds happens whether or not the steps have finished.
        Invoke("Show", 1.5f);
        Destroy(gameObject, 4.0f);
    }

    void Start()
    {
        gameObject.SetActive(false);
    }

    void Show()
    {
        gameObject.SetActive(true);
    }

    void OnDestroy()
    {
        Instance = null;
    }

    #endregion

    public void DestroyClick()
    {
        Destroy(gameObject);
    }



    public bool canControl = false;
    [SerializeField]
    public PromptData[] promptArr;
    [SerializeField]
    private GameObject cursorPrompt;//引导提示手，作为Hola的父对象
    [SerializeField]
    private GameObject cursorHola;//Hola

    /// <summary>
    /// 1、Hola的缩放
    /// 2、当Hola缩放到一定大小，手显示相应的提示信息
    /// 3、播放完毕
    /// </summary>
    /// <param name="tmpPromptArr"></param>



    IEnumerator ShowPrompt(PromptData[] tmpPromptArr)
    {
        foreach (var promptData in tmpPromptArr)
        {
            yield return new WaitForSeconds(promptData.waitTime);//在协同程序里面需要使用休眠的话，使用yield语句

            if (!cursorPrompt.activeInHierarchy)
                cursorPrompt.SetActive(true);
            Vector3 toPos = promptData.toPosition;
            // The tween starts from the current local position, so each step begins where the last
            // one ended, and the wait below matches its duration.
            MoveObj(gameObject, gameObject.transform.localPosition, toPos, promptData.time);
            promptData.RunDelegateBegin();
            yield return new WaitForSeconds(promptData.time);
            if (promptData.canShowHola)
            {
                // Hola grows from zero to 1.5 over 0.5 seconds, and the wait lets it finish.
                ScaleObj(cursorHola, Vector3.zero, new Vector3(1.5f, 1.5f, 0));
                yield return new WaitForSeconds(0.5f);
            }
            // A false canShowPrompt hides the pointer at the end of this step; the next step's
            // check shows it again.
            cursorPrompt.SetActive(promptData.canShowPrompt);
            promptData.RunDelegate();
        }

        if (promptEndDelegate != null)
            promptEndDelegate();
        canControl = true;
        gameObject.SetActive(false);
    }

    public void CShowPrompt()
    {
        gameObject.SetActive(true);
        StartCoroutine(ShowPrompt(promptArr));
    }

    /// <summary>
    /// 移动 
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="from"></param>
    /// <param name="to"></param>
    /// <param name="time"></param>
    void MoveObj(GameObject obj, Vector3 from, Vector3 to, float time)
    {
        TweenPosition tp = null;
        // Replacing any existing tween with a new one gives each step a fresh tween that plays
        // once from its own from value.
        if (obj.GetComponent<TweenPosition>() == null)
        {
            tp = obj.AddComponent<TweenPosition>();
        }
        else
        {
            tp = obj.GetComponent<TweenPosition>();
            Destroy(tp);
            tp = obj.AddComponent<TweenPosition>();
        }

        tp.duration = time;
        tp.style = UITweener.Style.Once;
        tp.from = from;
        tp.to = to;

    }

    void ScaleObj(GameObject obj, Vector3 from, Vector3 to)
    {
        TweenScale scale = null;
        if (obj.GetComponent<TweenScale>() == null)
        {
            scale = obj.AddComponent<TweenScale>();
        }
        else
        {
            scale = obj.GetComponent<TweenScale>();
            Destroy(scale);
            scale = obj.AddComponent<TweenScale>();
        }
        // The 0.5-second duration matches the wait after ScaleObj in ShowPrompt.
        scale.duration = 0.5f;
        scale.style = UITweener.Style.Once;
        scale.from = from;
        scale.to = to;
    }

}
