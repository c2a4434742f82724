/*
 * Tracks which scanned page is currently recognized, plays its Spine animation sequence through
 * SASeq, handles taps on it, and switches scene when a page from another book is scanned. Awake
 * activates the scene objects, and Start builds curPageDic from currentScenesPageList. AppearPage
 * and DisappearPage set and clear curPage and curPageObj together. Update does nothing until a
 * page is current; it then auto-plays the performance, checks for taps, and runs periodic cleanup.
 * Each page's progress lives in an ARPage, whose two flags decide what plays next.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class ARBodyMain : MonoBehaviour {
    /// <summary>
    /// Static access to the live instance; set in Awake and cleared in OnDestroy.
    /// </summary>
    public static ARBodyMain Instance;

    /// <summary>
    /// Compared with the scanned page's parent name in AppearPage; an unknown page whose parent has
    /// a different name starts a scene switch.
    /// </summary>
    public string bookIndex;

    public bool isAR = true;

    public Transform curPageObj;
    public ARPage curPage;
    /// <summary>
    /// Set when a switch begins, so further foreign pages scanned while the delayed load is pending
    /// do not start a second switch.
    /// </summary>
    public bool isSwitchScene;

    /// <summary>
    /// Each entry becomes a key of curPageDic in Init, so the same Transform listed twice makes
    /// Dictionary.Add throw.
    /// </summary>
    public List<Transform> currentScenesPageList;

    public Dictionary<Transform, ARPage> curPageDic;         //当前场景

    public List<Transform> otherScenesPageList;

    public Dictionary<Transform, ARPage> otherPageDic;       //其他场景

    private GameObject clickObj;
    private void Awake()
    {
        Instance = this;

        OpenARObj();
    }

    void OnDestroy()
    {
        Instance = null;
    }

    // Use this for initialization
    void Start () {

        // Prefab for the tap hint; ShowClick(true) makes a new copy each time it is called.
        clickObj = Resources.Load("ClickObj") as GameObject;

        // Added at runtime and asked to focus once at startup; further focusing comes from its own
        // tap handling.
        CameraControl cc = gameObject.AddComponent<CameraControl>();
        cc.TriggerAutoFocus();

        Init();
    }

    private void Init()
    {
        curPageObj = null;
        curPage = null;

        // Init must run before AppearPage, which looks pages up in this dictionary.
        curPageDic = new Dictionary<Transform, ARPage>();
        otherPageDic = new Dictionary<Transform, ARPage>();

        foreach (var itor in currentScenesPageList)
        {
            ARPage arPage = new ARPage();
            curPageDic.Add(itor, arPage);
        }
    }

    // Update is called once per frame  
    void Update () {
        // Until a page is recognized, nothing below runs, including the periodic cleanup.
        if (curPage == null)
        {
            return;
        }

        PagePerform();

        ClickPage();

        GCCollect();
    }

    private void OpenARObj()
    {
        // GameObject.Find only finds an active object, and a missing one throws here. Only
        // children and grandchildren are activated; deeper descendants keep their own state.
        GameObject AGO = GameObject.Find("ActiveGameObject");

        for (int i = 0; i < AGO.transform.childCount; i++)
        {
            AGO.transform.GetChild(i).gameObject.SetActive(true);
            for (int j = 0; j < AGO.transform.GetChild(i).childCount; j++)
            {
                AGO.transform.GetChild(i).GetChild(j).gameObject.SetActive(true);
            }
        }
    }



    /// <summary>
    /// With true, spawns a tap hint under "UI Root" and places it over the current page if there is
    /// one. With false, hint removal is left to NovicePrompt.
    /// </summary>
    public void ShowClick(bool isShow = true)
    {
        if (isShow)
        {
            Debuger.Log("ShowClick：");
            GameObject clickShow = GameObject.Instantiate(clickObj);
            clickShow.transform.parent = GameObject.Find("UI Root").transform;
            clickShow.transform.localScale = Vector3.one;
            clickShow.transform.localPosition = Vector3.zero;

            if (curPageObj != null)
            {
                // Maps the page from world to screen with the main camera, then to the UI camera's
                // viewport. For example, if both cameras fill the screen, a page drawn at screen
                // centre gives viewport (0.5, 0.5), which lands the hint at the centre of the UI.
                Vector3 posScreenToViewport = UICamera.currentCamera.ScreenToViewportPoint(Camera.main.WorldToScreenPoint(curPageObj.transform.position));

                clickShow.transform.position = UICamera.currentCamera.ViewportToWorldPoint(new Vector3(posScreenToViewport.x, posScreenToViewport.y, 0));
            }

        }
        else
        {
            if (NovicePrompt.Instance)
            {
                NovicePrompt.Instance.DestroyClick();
            }
        }
    }
    /// <summary>
    /// 扫描到标签
    /// </summary>
    /// <param name="pageObj"></param>
    public void AppearPage(Transform pageObj)
    {
        curPage = null;

        Debuger.Log("扫描到当前场景页面：");
 
        if (curPage != null)
        {
            Debuger.Log("扫描到当前场景页面：curPage != null");
            return;
        }

        // A known page becomes current and starts its entrance. An unknown page from the same book
        // is only logged.
        if (curPageDic.ContainsKey(pageObj))
        {
            Debuger.Log("扫描到当前场景页面：" + pageObj);

            curPageObj = pageObj;
            curPage = curPageDic[pageObj];

            // Both flags are cleared before ReadyForSA because its entrance call sets
            // EntranceComplete. Update's PagePerform then sees entrance done and performance
            // pending.
            curPage.EntranceComplete = false;
            curPage.PerformComplete = false;

            curPage.ReadyForSA(pageObj);
        }
        else
        {
            Debuger.Log("扫描到当前场景页面：" + pageObj);
            // Requires the page to have a parent, whose name is both compared with bookIndex and
            // used as the scene name in SkipScene.
            if (pageObj.parent.name != bookIndex && !isSwitchScene)
            {
                Debuger.Log("扫描到非当前场景页面：" + pageObj);
                isSwitchScene = true;
                DisappearPage();

                ARPageSceneUI.Instance.SwitchingSceneShow(pageObj);
                SkipScene(pageObj);
            }
        }
    }
    public void DisappearPage()
    {
        if (SoundManager.Instance.bGMusicSpeaker != null)
        {
            SoundManager.Instance.bGMusicSpeaker.Stop();
        }
        if (SASeq.Instance != null)
        {
            // Clearing isPlaySA lets the next page's entrance pass the guard in PlayEntranceSAAni.
            SASeq.Instance.isPlaySA = false;
            SASeq.Instance.StopSAAni();
        }

        if (curPage != null)
        {
            Debuger.Log("点击到curPage：" );
            curPage.ResetPage();
        }

        curPageObj = null;
        curPage = null;

        if (curPage == null)
        {
            Debuger.Log("点击到curPage null：" );

        }
    }
    
    void GCCollect() {
        // Runs every 200 frames, for example about every 3.3 s at 60 fps. Both calls are costly,
        // so the interval keeps them rare.
        if (Time.frameCount % 200 == 0)
        {
            Resources.UnloadUnusedAssets();

            System.GC.Collect();
        }
    }

    public void ClickPage()
    {
        // A left-button press that hits a collider not under the UI counts as a tap. The hit
        // object's parent must have the same name as the current page object, so names are
        // compared, not references.
        if (Input.GetMouseButtonDown(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, float.PositiveInfinity))
            {
                if (UICamera.isOverUI)
                {
                    return;
                }
                Transform clickTrans = hit.transform;
                Debuger.Log("点击到：" + clickTrans.name);
                Debuger.Log("点击到：" + (clickTrans.parent != null ? clickTrans.parent.name : string.Empty));
                if (clickTrans.parent != null && clickTrans.parent.name == curPageObj.name)
                {
                    Debuger.Log("点击到以后curPage.PerformComplete：" + curPage.PerformComplete);

                    // Taps only replay the performance after the automatic run has set
                    // PerformComplete.
                    if (curPage.PerformComplete)
                    {
                        ClickPageToShowPerform();
                    }
                }
            }
        }
    }

    public void ClickPageToShowPerform()
    {
        //引导
        ShowClick(false);

        Debuger.Log(curPage.PerformComplete +"-点击到点击到页面执行表演动画：" + curPage.EntranceComplete);

        // If SASeq is still playing, PlayPerformSAAni starts nothing but still sets the flag.
        if (curPage.EntranceComplete && curPage.PerformComplete)         //当前入场动画和表演动画都已经播放完成
        {
            curPage.PlayPerformSAAni();
        }
    }

    public void PagePerform()
    {
        // Plays the performance automatically once after the entrance. PlayPerformSAAni sets
        // PerformComplete, so this fires once per appearance.
        if (curPage.EntranceComplete && !curPage.PerformComplete && !SASeq.Instance.isPlaySA)      //入场动画完成并且并没有执行表演动画并且并没有执行表演
        {
            curPage.PlayPerformSAAni();
        }
    }



    public void PageIdle()
    {
        if (curPage.EntranceComplete && curPage.PerformComplete && !SASeq.Instance.isPlaySA)        //执行完入场动画并且执行完表演动画并且并没有执行待机
        {
            curPage.PlayIdleSAAni();
        }
    }

    /// <summary>
    /// The parent name is split on '_' and the third part picks the sound. For example, a parent
    /// named "a_b_c" loads "SwitchBookSounds/ARBody_c1". A name with fewer than three parts throws,
    /// as does a missing clip when its length is read below.
    /// </summary>
    public void SkipScene(Transform pageObj)
    {
        string[] arrStr = pageObj.parent.name.Split('_');

        //2.根据一级目录播放对应音效
        AudioClip audioClip = Resources.Load<AudioClip>("SwitchBookSounds/ARBody_"+ arrStr[2] + "1");

        SoundManager.Instance.PlayEffectSound(audioClip);

        // The scene load waits for the clip's length so the sound can finish first. The parent
        // name must also match a SceneConst value.
        StartCoroutine(LoadScene(pageObj.parent.name, audioClip.length));
    }

    /// <summary>
    /// After the delay, SceneManager routes the load through the Loading scene.
    /// </summary>
    public IEnumerator LoadScene(string sceneName, float delayTime)
    {
        yield return new WaitForSeconds(delayTime);

        SceneManager.Instance.LoadSceneByName(sceneName);
    }
}


/// <summary>
/// Holds one page's progress. It is a plain serializable class, so Unity does not call its Start or
/// Update.
/// </summary>
[System.Serializable]
public class ARPage    //同一页面下的状态，动画等...
{
    /// <summary>
    /// Both flags record that a step was requested, not that its animation ran: they are set even
    /// when SASeq was busy and started nothing.
    /// </summary>
    public bool EntranceComplete = false;
    public bool PerformComplete = false;

    void Start()
    {
    }

    void Update()
    {

    }

    /// <summary>
    /// Points the shared SASeq at this page and takes SAConfig from the child "SpineScript", which
    /// must exist. It then registers that config's events, starts its background music and a voice
    /// effect, and begins the entrance.
    /// </summary>
    public void ReadyForSA(Transform pageObj)
    {
        SASeq.Instance.pageObj = pageObj;

        Debuger.Log("HHHH:" + pageObj.name);
        Debuger.Log("NameHHHHH:" + SASeq.Instance.pageObj.name);

        SASeq.Instance.sAConfig = pageObj.FindChild("SpineScript").GetComponent<SAConfig>();

        SASeq.Instance.AddHandleEvent(SASeq.Instance.sAConfig.eventSK);
        
        SASeq.Instance.StartPageBGMusic(SASeq.Instance.sAConfig.bgMusic);
        SASeq.Instance.PlayEffectVoice("Cartoon32", "Cartoon32", 1);

        PlayEntranceSAAni(pageObj);
    }

    public void PlayEntranceSAAni(Transform pageObj)
    {
        if(!SASeq.Instance.isPlaySA)
        {
            // Turning SpineGroup off and on again restarts its components before sequence 0, the
            // entrance, is started.
            pageObj.FindChild("SpineGroup").gameObject.SetActive(false);
            pageObj.FindChild("SpineGroup").gameObject.SetActive(true);
            SASeq.Instance.isPlaySA = true;
            SASeq.Instance.StartSAAni(0);
        }

        EntranceComplete = true;
    }

    public void PlayPerformSAAni()
    {
        Debuger.Log("isPlaySA:" + !SASeq.Instance.isPlaySA);

        if (!SASeq.Instance.isPlaySA)
        {
            SASeq.Instance.isPlaySA = true;
            // The performance uses sequence 1.
            SASeq.Instance.StartSAAni(1);
        }

        PerformComplete = true;
    }

    public void PlayIdleSAAni()
    {
        if (!SASeq.Instance.isPlaySA)
        {
        }
    }

    /// <summary>
    /// Clearing both flags makes a page that reappears play its entrance and then its performance
    /// again.
    /// </summary>
    public void ResetPage()
    {
        EntranceComplete = false;
        PerformComplete = false;
    }


}
