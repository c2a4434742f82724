/*
 * Wraps the EasyCodeScanner plugin as a singleton, created on first use, that opens the camera
 * scanner and passes each decoded string to the caller's callback. On the first call, Scan creates
 * a host GameObject and initializes the plugin. It then stores the callback and id before
 * launching the scanner. Start subscribes to the plugin's events; OnDestroy unsubscribes and
 * clears Instance.
 */
using UnityEngine;
using System.Collections;
using System;


public class ScanCode : MonoBehaviour
{
	public static ScanCode Instance;
	public Renderer PlaneRender;
	private int mLessonID;

	public static string scanCode;
	private Action<string> callBack;

	public string scanTips = "请扫描授权码";
	
	public string url = "http://192.168.1.2/api/products/{ID}/auth/";
	
	// Use this for initialization
	void Start ()
	{
		EasyCodeScanner.OnScannerMessage += onScannerMessage;
		EasyCodeScanner.OnScannerEvent 	 += onScannerEvent;
		EasyCodeScanner.OnDecoderMessage += onDecoderMessage;
	}

	void OnDestroy()
	{
		EasyCodeScanner.OnScannerMessage -= onScannerMessage;
		EasyCodeScanner.OnScannerEvent -= onScannerEvent;
		EasyCodeScanner.OnDecoderMessage -= onDecoderMessage;
		Instance = null;
	}
	
	/// <summary>
	/// The callback and id are replaced on every call, so only the most recent caller receives
	/// results.
	/// </summary>
	public static void Scan(int _lessonID, Action<string> _callBack)
	{
		if (Instance == null)
		{
			GameObject go = new GameObject("ScanCode");
			Instance = go.AddComponent<ScanCode>();
			EasyCodeScanner.Initialize();
		}

		Instance.callBack = _callBack;
		Instance.mLessonID = _lessonID;
		
		EasyCodeScanner.launchScanner(true, Instance.scanTips, 64, true);
	}

	IEnumerator Post(Action<int> _callBack)
	{
		// Fills the {ID} placeholder with the id passed to Scan.
		string _path = url.Replace("{ID}", mLessonID.ToString());
		WWWForm _form = new WWWForm();
		_form.AddField("code", scanCode);
		_form.AddField("dev_id", SystemInfo.deviceUniqueIdentifier);
		WWW _www = new WWW (_path,_form.data);
		yield return _www;
		
		// The callback receives 0 when WWW reports no error, 1 when the reply's msg equals the
		// fixed message string, and 2 for any other error reply that has a body.
		if(_www.error != null)
		{
			Debuger.Log(_www.error + "            mmmmmmmmm");
			if (_www.text != null)
			{
				LitJson.JsonData _data = LitJson.JsonMapper.ToObject(_www.text);
				if(_data["msg"][0].ToString().Equals("授权码错误"))
				{
					_callBack(1);
				}
				else
				{
					_callBack(2);
				}
			}
		}
		else
		{
			_callBack(0);
		}	
	} 
	
	void onScannerMessage(string data)
	{
		Debuger.Log("EasyCodeScannerExample - onScannerMessage data:" + data);
		// Saved in the static scanCode before the callback runs.
		scanCode = data;
		callBack(scanCode);
	}
	
	void onScannerEvent (string eventStr)
	{
	}
	
	void onDecoderMessage (string data)
	{
		Debuger.Log("EasyCodeScannerExample - onDecoderMessage data:" + data);
	}
	
	
}
