/*
 * Drives the AR page's buttons and the photo flow. UIInit hooks each button in functionBtns to
 * ClickFunctionBtn and finds the UI objects by name, so those lookups must succeed before any
 * click is handled. A camera press hides the UI, stops the Vuforia camera and starts a
 * ScreenshotManager save. When that save raises ScreenshotFinishedSaving, ScreenshotSaved starts a
 * coroutine that grabs the screen into a texture, restores the UI and camera, and passes the image
 * to ARAlbumUI's share page. The album and return buttons log an event and load another scene.
 */
using UnityEngine;
using System.Collections;
using System;
using Vuforia;

using System.Collections.Generic;

public class ARPageSceneUI : MonoBehaviour {
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it is null once this object is gone.
	/// </summary>
	public static ARPageSceneUI Instance;

    public GameObject[] functionBtns;
    public Transform uiRoot;
	public Transform mainPanel;
	public GameObject whiteGlitter;
	public TweenAlpha blackBGAlpha;
	public Transform photoSharingSystem;
    public bool isPhoto;
	public GameObject switching;

	void Awake()
	{
		Instance = this;
		// Subscribing in Awake puts the handler in place before any camera press, and OnDestroy
		// removes it so the static event stops calling a destroyed object.
		ScreenshotManager.ScreenshotFinishedSaving += ScreenshotSaved;
	}

	void OnDestroy()
	{
		ScreenshotManager.ScreenshotFinishedSaving -= ScreenshotSaved;
		Instance = null;
	}

	// Use this for initialization
	void Start () 
	{
        UIInit();
	}
    public void UIInit()
    {
        foreach (var tmp in functionBtns)//初始化按钮点击事件
        {
            // onPress fires on both press and release, and ClickFunctionBtn acts only on the
            // press.
            UIEventListener.Get(tmp).onPress = ClickFunctionBtn;
        }
        // These lookups overwrite any Inspector references. A missing object makes Find or
        // FindChild return null, and the next dereference then throws.
        uiRoot = GameObject.Find("UI Root").transform;//初始化UI对象
		mainPanel = uiRoot.FindChild("MainPanel");
        photoSharingSystem = uiRoot.FindChild("PhotoSharingSystem");
		whiteGlitter = GameObject.Find("Effects").transform.FindChild("WhiteGlitter").gameObject;
		blackBGAlpha = mainPanel.FindChild("BlackBG").GetComponent<TweenAlpha>();
		switching = uiRoot.FindChild("Switching").gameObject;
		switching.SetActive(false);
    }

    public void ClickFunctionBtn(GameObject btn, bool state)//点击的事件的处理
    {
        if (!state)
	        return;
	    // Dispatch goes by GameObject name, so renaming a button stops its action, and unknown
	    // names do nothing.
	    switch (btn.name)
        {
            case "CameraBtn":
                ClickCameraBtn();
                break;
            case "AlbumBtn":
                ClickAlbumBtn();
                break;
            case "ReturnBtn":
				Debuger.Log("Return aaaaaa");
                ClickReturnBtn();
                break;
            default:
                break;
        }
    }

    public void ClickCameraBtn()
    {
        Debuger.Log("CurPage1:" + ARBodyMain.Instance.curPage);

        if (ARBodyInfoManager.Instance !=null)
        {
            if (CheckInfo.IsAndroid())
            {
                ARBodyInfoManager.Instance.TrackEvent(ARBodyStaticInfo.scan_Camera);
            }
            else {
                ARBodyInfoManager.Instance.TrackEvent(ARBodyStaticInfo.scan_Camera);
            }
        }
        
       
        Debuger.Log("点击拍照！");
        // The panels are hidden so they stay out of the screenshot; ScreenshotEffects enables
        // uiRoot's panel and the main panel again.
        gameObject.GetComponent<UIPanel>().enabled = false;
		mainPanel.gameObject.SetActive(false);

        CameraDevice.Instance.Stop();
        // ScreenshotEffects rebuilds the file name from this same prefix plus ScreenShotNumber, so
        // the two must stay in sync.
        StartCoroutine(ScreenshotManager.Save("BrisaBex",ARBodyStaticInfo.albumPath, true));
        Debuger.Log("拍照！");
        Debuger.Log("CurPage2:" + ARBodyMain.Instance.curPage);

    }

    public void ClickAlbumBtn()
    {
        if (ARBodyInfoManager.Instance != null)
        {
            if (CheckInfo.IsAndroid())
            {
                ARBodyInfoManager.Instance.TrackEvent(ARBodyStaticInfo.scan_Album);
            }
            else
            {
                ARBodyInfoManager.Instance.TrackEvent(ARBodyStaticInfo.scan_Album);
            }
        }
        // Records the current book as the previous scene. Enum.Parse ignores case but throws if
        // bookIndex matches no SceneConst name.
        SceneManager.Instance.prev = (SceneConst)Enum.Parse(typeof(SceneConst), ARBodyMain.Instance.bookIndex, true);
        SceneManager.Instance.LoadScene(SceneConst.ARBodyAlbum);
    }

    public void ClickReturnBtn()
    {
        if (ARBodyInfoManager.Instance != null)
        {
            if (CheckInfo.IsAndroid())
            {
                ARBodyInfoManager.Instance.TrackEvent(ARBodyStaticInfo.scan_Return);
            }
            else
            {
                ARBodyInfoManager.Instance.TrackEvent(ARBodyStaticInfo.scan_Return);
            }
        }
        // Unsubscribing here as well as in OnDestroy stops a save that finishes during the scene
        // change from starting the share flow.
        ScreenshotManager.ScreenshotFinishedSaving -= ScreenshotSaved;
        SceneManager.Instance.LoadScene(SceneConst.ARBodyMenu);
    }

    //保存图片之后运行
    void ScreenshotSaved()
    {
        StartCoroutine(ScreenshotEffects());

    }



    IEnumerator ScreenshotEffects()
    {
        // ReadPixels needs the finished frame, so the copy waits for the end of the frame.
        yield return new WaitForEndOfFrame();
        int width = Screen.width;
        int height = Screen.height;
        Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
        tex.name = "tex";
        tex.ReadPixels(new Rect(0, 0, width, height), 0, 0, true);
        tex.Compress(false);
        tex.Apply();
        
		
		uiRoot.gameObject.GetComponent<UIPanel>().enabled = true;
        CameraDevice.Instance.Start();
		
		if(SASeq.Instance != null)
		{
			SASeq.Instance.PlayEffectVoice("DropShutter","DropShutter",1);
		}
		mainPanel.gameObject.SetActive(true);
		Debuger.Log("拍照完成");
		
		if(SoundManager.Instance.bGMusicSpeaker != null)
		{
			SoundManager.Instance.bGMusicSpeaker.Stop();
		}
		if(SASeq.Instance != null)
		{
			SASeq.Instance.isPlaySA = false;
			SASeq.Instance.StopSAAni();
		}
		
        // Matches the saved file's name, e.g. prefix_3.png when ScreenShotNumber is 3.
        ARAlbumUI.Instance.choiceFileName = "BrisaBex_" + ScreenshotManager.ScreenShotNumber + ".png";
        ARAlbumUI.Instance.ShowSharePage(tex);
        photoSharingSystem.Find("Title").gameObject.SetActive(true);
        isPhoto = true;
		// Turning ARCamera off and on again re-runs its components' OnDisable and OnEnable.
		GameObject _camera = GameObject.Find("ARCamera");
        _camera.gameObject.SetActive(false);
        _camera.gameObject.SetActive(true);
    }

	//切换场景的时候显示加载内容
	public void SwitchingSceneShow(Transform pageObj)
	{
		// The parent's name needs an underscore, e.g. Page_3 gives pageStr[1] = "3" and loads
		// UI/Book/Book3. A name without one leaves pageStr[1] out of range.
		string[] pageStr = pageObj.parent.name.Split(new char[]{'_'});
		UITexture coverTex = switching.transform.FindChild("Cover").GetComponent<UITexture>();
		
		Texture2D cover = Resources.Load<Texture2D>("UI/Book/Book" + pageStr[1]);
		coverTex.mainTexture = cover;
		switching.SetActive(true);
	}
}
