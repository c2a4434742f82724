/*
 * Runs an album and share screen. On Start it builds a name-to-page lookup from pageList, routes
 * every button in btns to ClickBtn, and then either loads recent screenshots into a grid (album
 * mode) or only works out the storage path. Screenshots are read from path by numbered file name,
 * created from the pic prefab under gird, and the grid is laid out once loading ends. Share
 * buttons open a verification page first, then pass path plus choiceFileName to the sharing
 * manager, whose failure callback shows a failure page. Instance is set in Awake and cleared,
 * along with pageDic, in OnDestroy.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using cn.sharesdk.unity3d;

public class ARAlbumUI : MonoBehaviour 
{
	public GameObject PhotoSharingSystem;

	/// <summary>
	/// Static lookup keyed by GameObject name and filled by InitARAlbumUI; a duplicate name in
	/// pageList makes Add throw, and lookups made before that run fail.
	/// </summary>
	public static Dictionary<string,GameObject> pageDic;
	public List<GameObject> pageList;

	public string path;
	/// <summary>
	/// Nothing in this class assigns it; it is appended to path to form the file handed to sharing.
	/// </summary>
	public string choiceFileName;
	public GameObject gird;
	public GameObject pic;
	public GameObject help;

	public GameObject[] btns;
	
	/// <summary>
	/// When true, Start loads photos and ClickCloseBtn re-shows AlbumPage; when false, Start only
	/// resolves path.
	/// </summary>
	public bool isAlbum = true;

	private static Dictionary<string, int> ds;

    //点击进入查看年体相册指南中的下载身体名片
    private string downCardURL = @"http://www.arbody-wiki.example/body_wiki/";

	public static ARAlbumUI Instance = null;

    /// <summary>
    /// Orders FileInfo objects by creation time, oldest first; any argument that is not a FileInfo
    /// becomes null and its dereference throws.
    /// </summary>
    public class FileComparer : System.Collections.IComparer
    {
        public int Compare(System.Object o1, System.Object o2)
        {
            FileInfo f1 = o1 as FileInfo;
            FileInfo f2 = o2 as FileInfo;
            return f1.CreationTime.CompareTo(f2.CreationTime);
        }
    }

    private void Awake()
	{
        Instance = this;
    }

    private void OnDestroy()
	{
		Instance = null;

		// pageDic is static, so it is cleared here to drop references to this screen's pages.
		pageDic.Clear();
	}

	void Start () 
	{
		if(help !=null)
		{
			if(RegisterSYVEREL.isAuth)
			{
				help.SetActive(false);
			}
		}

		InitARAlbumUI();
		if(isAlbum)
		{
			GetAllPhoto();
		}
		else
		{
			InitPath();
		}

		// Without WeChat installed, the second and third entries of btns are hidden.
		if(!IOSPlugin.IsWXAppInstalled())
		{
			if(btns.Length>1)
			{
				btns[1].SetActive(false);
				btns[2].SetActive(false);
			}			
		}	
	}

	public void InitARAlbumUI()
	{
		pageDic = new Dictionary<string, GameObject>();
	
		foreach (GameObject go in pageList)
		{
			pageDic.Add (go.name, go);
		}

		foreach (GameObject go in btns)
		{
			// onPress fires on both press and release; ClickBtn acts only on the press.
			UIEventListener.Get(go).onPress = ClickBtn;
		}
	}

	/************************************************/
	/************************UI**********************/
	#region UI
	private void ShowHelp()
	{
		if (CheckInfo.IsAndroid ())
		{
			
			help.transform.FindChild ("DownCardBtn").GetComponent<UITexture> ().mainTexture = Resources.Load<Texture2D>("UI/PromptBoxSetUpAndroid");
		} 
		else 
		{
			help.transform.FindChild ("DownCardBtn").GetComponent<UITexture> ().mainTexture = Resources.Load<Texture2D>("UI/PromptBoxSetUpIOS");
		}

		help.SetActive(true);
	}

    public void ClickBtn(GameObject btn,bool state)
	{
        if (!state) return;

		switch (btn.name) 
		{
		case "ReturnBtn":

			ClickReturnBtn();
			break;

		case "CloseBtn":

			ClickCloseBtn(btn);
			break;

		case "HelpBtn":

			ShowHelp();
			break;

		case "CloseHelpBtn":

			help.SetActive(false);
			break;

		case "ToAuthBtn":

			ARBodyMenuUI.ToAuth = true;

			SceneManager.Instance.LoadSceneByName("ARBodyMenu");

			break;

		case "DownCardBtn":

			// The link opens only from the verification page's callback.
			VerifyManager.ShowVerifyPage(
				delegate
				{
					Application.OpenURL(downCardURL);
				}, null);
				
			break;

			#region 分享
		case "WeChatBtn":

			VerifyManager.ShowVerifyPage(ClickToWeChat, null);

			break;

		case "MomentsBtn":

			VerifyManager.ShowVerifyPage(ClickToMoments, null);

			break;

			#endregion

		case "YesBtn":

			ClickYesBtn();

			break;

		default:
		
			break;
		}
	}
	#endregion


	/************************加载图片**********************/
	#region 加载图片

	public void InitPath()
	{
		path = Application.persistentDataPath + "/";
				
		if (CheckInfo.IsAndroid())
		{
			// On Android the path climbs four directories above persistentDataPath to reach DCIM,
			// then enters ARBodyStaticInfo.albumPath.
			path = Application.persistentDataPath + "/../../../../DCIM/" + ARBodyStaticInfo.albumPath + "/";
		} 

		Debuger.Log("path:"+path);
	}

	public void GetAllPhoto()
	{		
		InitPath();

		try
		{
			// The catch covers only starting the coroutine, not failures raised later while it
			// loads; it logs and rethrows.
			StartCoroutine(InitAlbumIos(path));
		}
		catch (System.Exception ex)
		{	
			Debuger.Log ("文件夹：" + ex.ToString () + "不存在");
			throw;
		}					
	}

	/// <summary>
	/// Results are sorted oldest first, so InitAlbum walks the array backward to show the newest
	/// first.
	/// </summary>
	public FileInfo[] GetFiles(string path,string fileType)
	{
		DirectoryInfo di = new DirectoryInfo(path);
		FileInfo[] fi = di.GetFiles(fileType);
		
		FileComparer comparer = new FileComparer();  
		System.Array.Sort(fi, comparer); 
		
		return fi;
	}

	/// <summary>
	/// Loads at most 10 of the newest files; with 25 files it loads indexes 24 down to 15.
	/// </summary>
	IEnumerator InitAlbum(FileInfo []photoFiles,string path)
	{
		int picNum = 0;
		for(int i = photoFiles.Length - 1;i >= 0;i--)		
		{
			using (WWW www = new WWW("file:///" + path + photoFiles[i].Name))
			{
				
				yield return www;

				GameObject obj = Instantiate(pic);
				obj.transform.parent = gird.transform;
				
				obj.GetComponent<ARPic>().InitPic(photoFiles[i].Name,www.texture);

			}
			picNum++;
			
			if(picNum >= 10)
			{				
				break;
			}
		}
		
		gird.GetComponent<UIGrid>().Reposition();
	}

	IEnumerator InitAlbumIos(string path)
	{
		// Files are named BrisaBex_N.png with N counting up to ScreenShotNumber; missing numbers
		// are skipped, not replaced, so fewer than 10 may show.
		if(ScreenshotManager.ScreenShotNumber <= 10)
		{			
			for(int i = ScreenshotManager.ScreenShotNumber;i > 0;i--)
			{
				string picPath = path+"BrisaBex" + "_"+i+".png";
				if(!File.Exists(picPath))
				{
					continue;
				}

				using (WWW www = new WWW("file:///" + path + "BrisaBex" + "_"+i+".png"))
				{
					
					yield return www;


					GameObject obj = Instantiate(pic);
					obj.transform.parent = gird.transform;
					
					obj.GetComponent<ARPic>().InitPic("BrisaBex" + "_"+i,www.texture);
					
				}
			}
		}
		else
		{
			// For example, with ScreenShotNumber 14 it tries 14 down to 5.
			for(int i = ScreenshotManager.ScreenShotNumber;i > ScreenshotManager.ScreenShotNumber - 10;i--)
			{
				string picPath = path+"BrisaBex" + "_"+i+".png";
				if(!File.Exists(picPath))
				{
					continue;
				}
				
				using (WWW www = new WWW("file:///" + path + "BrisaBex" + "_"+i+".png"))
				{
					
					yield return www;
					
					
					GameObject obj = Instantiate(pic);
					obj.transform.parent = gird.transform;
					
					obj.GetComponent<ARPic>().InitPic("BrisaBex" + "_"+i,www.texture);
					
				}
			}
		}
		
		// Laying out runs once, after every picture has been added.
		gird.GetComponent<UIGrid>().Reposition();
	}
	#endregion


	/************************上一页按钮**********************/
	public void ClickReturnBtn()
	{
        Debuger.LogWarning("SceneManager.Instance.prev:" + SceneManager.Instance.prev);

        SceneManager.Instance.LoadScene(SceneManager.Instance.prev);
	}
	
	public void ClickCloseBtn(GameObject btn)
	{
        Debuger.Log("dddddddd");

        // Clears the photo flag on the page scene, if one exists, before hiding the pages.
        if (ARPageSceneUI.Instance != null)
        {
            ARPageSceneUI.Instance.isPhoto = false;
        }

        CommonUIManager.Instance.HideChildGameObj(pageList);

        if (isAlbum)
		{
			pageDic["AlbumPage"].SetActive(true);			
		}

		// With no ARBodyMain in the scene there is no page state to reset.
		if(ARBodyMain.Instance == null)
		{
            return;
        }

		if(ARBodyMain.Instance.curPage !=null)
		{
			// Resets both flags so the current page's entrance and perform steps count as not yet
			// complete.
			ARBodyMain.Instance.curPage.EntranceComplete = false;
			ARBodyMain.Instance.curPage.PerformComplete = false;
		}
	}

    #region 微信分享
    public void ClickToWeChat()
	{
		// Does nothing if the info manager is absent; both platform branches track the same event
		// and share the same way.
		if(ARBodyInfoManager.Instance!=null)
		{
			if(CheckInfo.IsAndroid())
			{
				ARBodyInfoManager.Instance.TrackEvent(ARBodyStaticInfo.album_WeChat);

                OnShareToWeChatSessionBySel(PlatformType.WeChat);
			}
			else
			{
				ARBodyInfoManager.Instance.TrackEvent(ARBodyStaticInfo.album_WeChat);

                OnShareToWeChatSessionBySel(PlatformType.WeChat);
			}
		}
	}

	public void ClickToMoments()
	{
		if(ARBodyInfoManager.Instance!=null)
		{
			if(CheckInfo.IsAndroid())
			{
				ARBodyInfoManager.Instance.TrackEvent(ARBodyStaticInfo.album_Moments);

                OnShareToWeChatSessionBySel(PlatformType.WeChatMoments);
			}
			else
			{
				ARBodyInfoManager.Instance.TrackEvent(ARBodyStaticInfo.album_Moments);

                OnShareToWeChatSessionBySel(PlatformType.WeChatMoments);
            }
		}
	}
    #endregion

    public void ShowSharePage(Texture texture)
	{		
		// SharePage needs a child named Picture with a UITexture.
		UITexture _ui = (pageDic["SharePage"].transform.FindChild("Picture")).GetComponent<UITexture>();
		
		_ui.mainTexture = texture;
		
		CommonUIManager.Instance.HideChildGameObj(pageList);
		pageDic["SharePage"].SetActive(true);
	}

	public void ShowShareFailurePage()
	{
		pageDic["ShareFailurePage"].SetActive(true);
	}

    public void OnShareToWeChatSessionBySel(PlatformType platformType)
    {
        ARBodyInfoManager.Instance.PlatformStr = "微信";

        // The failure callback is registered before the share starts so ShareFail can receive the
        // error.
        ARBodyInfoManager.Instance.shareSdkAction = ShareFail;

        Debuger.Log("path + choiceFileName:" + this.path + choiceFileName);

        ARBodyInfoManager.Instance.ShareToOther(2, platformType,
                                                   this.path + choiceFileName);
    }

    private void ShareFail(string msg)
    {
        ShowShareFailurePage();
        // The formatted message uses '*' as a placeholder that is turned into a line break.
        Debuger.Log("分享失败：" + string.Format("分享失败*请安装{0}后，重新分享", msg).Replace('*', '\n'));
    }

    public void ClickYesBtn()
	{
		// Dismisses the failure page that ShowShareFailurePage opened.
		pageDic["ShareFailurePage"].SetActive(false);
	}
}
