/*
 * Manages device authorization and a one-time phone registration against a remote service, and
 * saves both results in PlayerPrefs so later launches can skip the network. Start resolves the
 * device id, chooses endpoints and logging by build type, and then calls CheckAuth. Every
 * confirmed authorization, whether cached or from the server, leads into CheckRegister. Each
 * network check is a coroutine that posts a form with the auth code and device id, then reads
 * errcode from the JSON reply. The reply updates the static isAuth, the isRegister flag and
 * whether the menu's registration button is visible.
 */
using UnityEngine;
using System.Collections;

public class RegisterSYVEREL : MonoBehaviour {

	/// <summary>
	/// Assigned in Awake and cleared in OnDestroy, so it is null before Awake runs and after this
	/// component is destroyed.
	/// </summary>
	public static RegisterSYVEREL Instance;

	/// <summary>
	/// These three endpoints are replaced in Start for Dev builds, so values edited in the
	/// inspector take effect only for other build types.
	/// </summary>
	public string AuthPath = "http://api.arbook-service.example/api/products/10/auth/";
	public string PhoneCodePath = "http://api.arbook-service.example/api/products/10/gift_send/";
	public string RegisterPath = "http://api.arbook-service.example/api/products/10/gift/";
	/// <summary>
	/// These are PlayerPrefs key names; code here checks only whether the key exists and never
	/// reads the stored int.
	/// </summary>
	public string authFlag = "authed";
	public string registerFlag = "registerVIP";

	/// <summary>
	/// Sent with every auth and registration request; it is set from a scanned or typed code in
	/// Auth, from the server's msg on errcode 1003, or from the "authCode" pref on the cached path.
	/// </summary>
	public string authCode = string.Empty;//不必自己设置此字段

	private string appId = "10";
	/// <summary>
	/// Cache used by GetDevId; the empty string means the plugin has not been queried yet.
	/// </summary>
	private string uniqueId = string.Empty;

	[HideInInspector]
	public bool isGift;

	[HideInInspector]
	public bool isGiveSucess;

	/// <summary>
	/// Static so that other components, such as the trackable handler, can read it without a
	/// reference to this instance; it is set true here by the cached path, errcode 1003 or errcode
	/// 0.
	/// </summary>
	public static bool isAuth;

	public bool isRegister;

	void Awake()
	{
		// Set in Awake so the instance exists before other scripts' Start methods run.
		Instance = this;
	}

	void Start()
	{
		// Called only for its side effect of filling the uniqueId cache before any request form is
		// built.
		GetDevId();

		// The endpoint choice must come before CheckAuth, because its first request reads
		// AuthPath.
		if(ARBodyInfoManager.Instance.info.versionType == ARBodyInfoManager.BookType.Dev)
		{
			AuthPath = "http://192.168.1.86/api/products/10/auth/";
			PhoneCodePath = "http://192.168.1.86/api/products/10/gift_send/";
			RegisterPath = "http://192.168.1.86/api/products/10/gift/";

			Debuger.EnableLog = true;
			Debuger.EnableLogOnScreen = true;
		}
		else
		{
			Debuger.EnableLog = false;
			Debuger.EnableLogOnScreen = false;
		}

		CheckAuth();
	}


	void OnDestroy()
	{
		Instance = null;
	}
	
	/// <summary>
	/// Reflects only Unity's reachability flag and does not confirm that the server answers.
	/// </summary>
	public bool isNetwork
	{
		get
		{
			if (Application.internetReachability == NetworkReachability.NotReachable) 
			{
				return false;
			}
			return true;
		}
	}
	
	/// <summary>
	/// 获取设备唯一表示
	/// </summary>
	/// <returns>The dev identifier.</returns>
	public string GetDevId()
	{
		// After the first non-empty result the plugin is not queried again; an empty result from
		// the plugin makes every call query again.
		if(uniqueId != string.Empty)
			return uniqueId;

		uniqueId = IOSPlugin.GetDevUniqueId();
		return uniqueId;
	}
	

	
	/// <summary>
	/// 获取设备网络类型
	/// </summary>
	void GetNetWorkType()
	{
	}

	/// <summary>
	/// 检查授权,打开授权页
	/// </summary>
	public void CheckAuth()
	{
		// Any stored authFlag key restores authorization offline from prefs and moves straight to
		// the register check.
		if(PlayerPrefs.HasKey(authFlag))
		{
			isAuth = true;
			authCode = PlayerPrefs.GetString("authCode");
			CheckRegister();
			return;
		}
		
		// When offline, isAuth becomes false and nothing retries later; CheckAuth has to be called
		// again.
		if(isNetwork)
		{
			StartCoroutine(IECheckAuth());
		}
		else
		{
			isAuth = false;
		}
	}

	/// <summary>
	/// 检查未授权过的设备，通过设备唯一ID识别
	/// </summary>
	/// <returns>The auth.</returns>
	IEnumerator IECheckAuth()
	{
		// Posts only the device id, with no code, to learn whether this device was authorized
		// earlier.
		WWWForm _form = new WWWForm();
		_form.AddField("dev_id", GetDevId());

		WWW _www = new WWW(AuthPath, _form);
		
		yield return _www;

		// The body is acted on only when WWW reports an error; a reply without an error ends the
		// coroutine with no state change.
		if(_www.error != null)
		{
			Debuger.Log("_wwwError: "+ _www.error);

			if(!string.IsNullOrEmpty(_www.text))
			{
				Debuger.Log("_www.text: "+_www.text);

				LitJson.JsonData _data = LitJson.JsonMapper.ToObject(_www.text);

				// errcode and msg are read as arrays, and their first element is used; this block
				// has no try/catch, so a malformed body throws here and stops the coroutine.
				string errcode = _data["errcode"][0].ToString();

				switch (errcode) {
				// On 1003, the server's msg becomes authCode and both prefs are written, so the
				// next launch takes the cached path in CheckAuth.
				case "1003":
					//授权过的设备
					authCode = _data["msg"][0].ToString();

					PlayerPrefs.SetInt(authFlag, 1);
					PlayerPrefs.SetString("authCode", authCode);

					isAuth = true;

					//check 是否已领取
					CheckRegister();
					break;
				// On 1004 the registration button is hidden; any other errcode leaves all state
				// unchanged.
				case "1004":
					//未授权设备
					//打开授权页;
					isAuth = false;
					ARBodyMenuUI.Instance.UIRoot.FindChild("Sea/Part_4_More/Page_2_EarlyEducation/Registered_button").gameObject.SetActive(false);
					break;
				}
			}
			else
			{
				// An error with an empty body is treated as an unreachable server and clears
				// authorization.
				isAuth = false;
				Debuger.LogError("连接服务器失败");
			}
			
		}

		_www = null;
	}

	/// <summary>
	/// 显示扫描二维码页
	/// </summary>
	public void ShowScanQRCode()
	{
		// Passes 10 as the id and Auth as the callback, so a scanned string follows the same path
		// as a typed code.
		ScanCode.Scan(10, Auth);
	}

	/// <summary>
	/// 手动输入方式
	/// </summary>
	/// <param name="code">Code.</param>
	public void Auth(string code)
	{
		if(!isNetwork)
		{
			Debuger.Log("请检查网络");

			ARBodyMenuUI.Instance.ShowAuthErorrInfo("请检查网络");
			return;
		}
		
		// Stored before the coroutine starts because IEAuth reads this field; it is written to
		// prefs only after the server answers 0.
		authCode = code;
		
		StartCoroutine(IEAuth());
	}

	/// <summary>
	/// 成功返回码: errcode`0`; errcode`1003`
	/// 失败返回码： errcode`1001`; errcode`1002`.
	/// 发送者:客户端，post 授权三元组(产品 ID，授权码，设备唯一标识)
	/// 接收者:App
	/// </summary>
	IEnumerator IEAuth()
	{
		WWWForm _form = new WWWForm();
		_form.AddField("code", authCode);
		_form.AddField("dev_id", GetDevId());

		WWW _www = new WWW(AuthPath, _form);

		yield return _www;

		Debuger.Log("_www.text: "+_www.text);

		// In the error branch, parse failures are caught and shown to the user as a server
		// failure; errcodes other than 1001 and 1002 are only logged.
		if(_www.error != null)
		{
			if(!string.IsNullOrEmpty(_www.text))
			{
				Debuger.LogError("_www.text: "+_www.text);
			
				try {
					LitJson.JsonData _data = LitJson.JsonMapper.ToObject(_www.text);
					
					string errcode = _data["errcode"][0].ToString();
					
					switch (errcode) {
					case "1001":
						//授权三元组有误
						ARBodyMenuUI.Instance.ShowAuthErorrInfo("授权码错误");
						break;
					case "1002":
						//授权次数用光
						ARBodyMenuUI.Instance.ShowAuthErorrInfo("授权次数用完");
						break;
					}
				}
				catch(System.Exception e)
				{
					Debuger.LogError("Exception: "+e);
					
					ARBodyMenuUI.Instance.ShowAuthErorrInfo("连接服务器失败,请稍后再试");
				}
			}
			else
			{
				Debuger.LogError("连接服务器失败");
				
				ARBodyMenuUI.Instance.ShowAuthErorrInfo("连接服务器失败,请稍后再试");
			}
			
		}
		else
		{
			if(!string.IsNullOrEmpty(_www.text))
			{
				// This parse is outside any try, so a malformed body in a successful reply ends
				// the coroutine without a message.
				LitJson.JsonData _data = LitJson.JsonMapper.ToObject(_www.text);

				string errcode = _data["errcode"][0].ToString();
				
				switch (errcode) {
				// Order matters on 0: state and prefs are saved before the pages change, and
				// CheckRegister comes last because it returns early unless isAuth is true.
				case "0":
					Debuger.Log("授权成功");

					ARBodyInfoManager.Instance.TrackEvent(ARBodyStaticInfo.isAuthed);
					isAuth = true;
					PlayerPrefs.SetInt(authFlag, 1);
					PlayerPrefs.SetString("authCode", authCode);
					ARBodyMenuUI.Instance.ShowAuthPage(false);
					ARBodyMenuUI.Instance.ShowHideMainCma(false);

					ARBodyMenuUI.Instance.ShowPart("Part_4_ChooesBook");

					//check 是否已领取
					CheckRegister();

					break;
				}
			}
		}

		_www = null;
	}

	/// <summary>
	/// 检查绑定手机
	/// 只有授权成功,才检查
	/// </summary>
	public void CheckRegister()
	{
		// The button is hidden whenever the device is unauthorized or already registered; it is
		// shown when offline after authorization or when the server answers 1024.
		if(!isAuth)
		{
			ARBodyMenuUI.Instance.UIRoot.FindChild("Sea/Part_4_More/Page_2_EarlyEducation/Registered_button").gameObject.SetActive(false);
			return;
		}

		// A stored registerFlag key settles the state without contacting the server.
		if(PlayerPrefs.HasKey(registerFlag))
		{
			isRegister = true;
			ARBodyMenuUI.Instance.UIRoot.FindChild("Sea/Part_4_More/Page_2_EarlyEducation/Registered_button").gameObject.SetActive(false);
			return;
		}

		if(isNetwork)
		{
			StartCoroutine(IECheckRegister());
		}
		else
		{
			// Offline, the button is still shown, so the user can attempt registration later.
			ARBodyMenuUI.Instance.UIRoot.FindChild("Sea/Part_4_More/Page_2_EarlyEducation/Registered_button").gameObject.SetActive(true);
			isRegister = false;
		}
	}

	/// <summary>
	/// 检查是否领取
	/// 如果获取失败,为了不影响在线阅读也可以不去检查
	/// 直接屏蔽领取按钮
	/// 不想屏蔽,则点击领取按钮获取失败则弹框说明
	/// 获取成功:errcode`0`, errcode`1023`
	/// 获取失败:errcode`1024`, errcode`1001`
	/// </summary>
	/// <returns>The vip.</returns>
	IEnumerator IECheckRegister()
	{
		// Posts to the same RegisterPath as IEVIPRegister but without phone or verify_code, and
		// uses the reply to decide whether this device can still register.
		WWWForm _form = new WWWForm();
		_form.AddField("code", authCode);
		_form.AddField("dev_id", GetDevId());

		WWW _www = new WWW(RegisterPath, _form);

		yield return _www;
		
		if(_www.error != null)
		{
			if(!string.IsNullOrEmpty(_www.text))
			{
				LitJson.JsonData _data = LitJson.JsonMapper.ToObject(_www.text);
				string errcode = _data["errcode"][0].ToString();

				switch (errcode) {
				// On 1023, registerFlag is persisted, so later CheckRegister calls skip the
				// server.
				case "1023":
					//你没有试听机会
					PlayerPrefs.SetInt(registerFlag, 1);

					ARBodyMenuUI.Instance.UIRoot.FindChild("Sea/Part_4_More/Page_2_EarlyEducation/Registered_button").gameObject.SetActive(false);

					isRegister = true;
					break;
				case "1024":
					isRegister = false;
					ARBodyMenuUI.Instance.UIRoot.FindChild("Sea/Part_4_More/Page_2_EarlyEducation/Registered_button").gameObject.SetActive(true);
					break;
				}

			}
			else
			{
				// An error with an empty body is only logged, and the button and isRegister keep
				// their previous state.
				Debuger.Log("连接服务器失败");
			}
		}

		_www = null;
	}

	/// <param name="phone">Phone.</param>
	public void GetVCode(string phone)
	{
		// Unlike VIPRegister, being offline here is only logged and not shown to the user.
		if(!isNetwork)
		{
			Debuger.Log("请检查网络");
			return;
		}
		
		StartCoroutine(IEGetVCode(phone));
	}
	
	/// <summary>
	/// 成功返回码: errcode`0`;
	/// 失败返回码： errcode`1011`, errcode`1012`
	/// 发送者:客户端，post 手机号信息
	/// 接收者: App
	/// </summary>
	/// <param name="phone">Phone.</param>
	IEnumerator IEGetVCode(string phone)
	{
		// Sends only the phone number; the user sees a failure message only when the body is empty
		// or cannot be parsed.
		WWWForm _form = new WWWForm();
		_form.AddField("phone", phone);
		
		WWW _www = new WWW(PhoneCodePath, _form);
		
		yield return _www;
		
		if(_www.error != null)
		{
			if(!string.IsNullOrEmpty(_www.text))
			{
				try
				{
					LitJson.JsonData _data = LitJson.JsonMapper.ToObject(_www.text);
					string errcode = _data["errcode"][0].ToString();

					switch (errcode) {
					case "0":
						//赠送成功
						break;
					case "1011":
						//authCode错误
						break;
					case "1012":
						//赠送次数用光
						break;
					}
				}
				catch(System.Exception e)
				{
					ARBodyMenuUI.Instance.ShowRegisterErorrInfo("连接服务器失败,请稍后再试");

					Debuger.Log("连接服务器失败,请稍后再试"+e);
				}
			}
			else
			{
				ARBodyMenuUI.Instance.ShowRegisterErorrInfo("连接服务器失败,请稍后再试");
				
				Debuger.Log("连接服务器失败,请稍后再试");
			}
			
		}

		_www = null;
	}

	/// <summary>
	/// errcode`0`
	/// errcode`1001`
	/// errcode`1002`
	/// errcode`1021`
	/// errcode`1022`
	/// errcode`1023`
	/// </summary>
	/// <param name="phone">Phone.</param>
	/// <param name="vCode">V code.</param>
	public void VIPRegister(string phone, string vCode)
	{
		if(!isNetwork)
		{
			Debuger.Log("请检查网络");

			// Being offline is reported through the registration error display, and no coroutine
			// starts.
			ARBodyMenuUI.Instance.ShowRegisterErorrInfo("请检查网络");
			return;
		}
		
		StartCoroutine(IEVIPRegister(phone, vCode));
	}

	/// <summary>
	/// 成功返回码: errcode`0`
	/// 失败返回码： errcode`1021`
	/// 发送者:客户端，post 赠送信息
	/// 接收者: App
	/// </summary>
	/// <param name="phone">Phone.</param>
	/// <param name="vCode">V code.</param>
	IEnumerator IEVIPRegister(string phone, string vCode)
	{
		Debuger.Log("注册VIP: " + appId+"-"+phone +"-"+ GetDevId());

		// Combines the phone, the stored authCode, the device id and the verification code, so
		// authCode must already be set by Auth or by the cached path.
		WWWForm _form = new WWWForm();
		_form.AddField("phone", phone);
		_form.AddField("code", authCode);
		_form.AddField("dev_id", GetDevId());
		_form.AddField("verify_code", vCode);
		
		WWW _www = new WWW(RegisterPath, _form);
		
		yield return _www;
		
		if(_www.error != null)
		{
			Debuger.LogError("_www.error: "+ _www.error);

			if(!string.IsNullOrEmpty(_www.text))
			{
				Debuger.Log("_www.text: "+_www.text);

				try
				{
					LitJson.JsonData _data = LitJson.JsonMapper.ToObject(_www.text);
					string errcode = _data["errcode"][0].ToString();

					// 1022 and 1023 show a message; 1021 and unlisted codes change nothing.
					switch (errcode) {
					case "1021":
						break;
					case "1022":
						//验证码错误
						ARBodyMenuUI.Instance.ShowRegisterErorrInfo("验证码错误");
						break;
					// 1023 updates local state as a success does, persisting the flag and hiding
					// the button, while also showing a message.
					case "1023":
						//你没有试听机会
						PlayerPrefs.SetInt(registerFlag, 1);
						isRegister = true;

						ARBodyMenuUI.Instance.ShowRegisterErorrInfo("以注册过了");
						ARBodyMenuUI.Instance.UIRoot.FindChild("Sea/Part_4_More/Page_2_EarlyEducation/Registered_button").gameObject.SetActive(false);
						break;
					}
				}
				catch(System.Exception e)
				{
					ARBodyMenuUI.Instance.ShowRegisterErorrInfo("连接服务器失败,请稍后再试");
					
					Debuger.Log("连接服务器失败,请稍后再试");
					Debuger.LogError("Exception: "+e);
				}
			}
			else
			{
				ARBodyMenuUI.Instance.ShowRegisterErorrInfo("连接服务器失败,请稍后再试");

				Debuger.Log("连接服务器失败");
			}
			
		}
		else
		{
			if(!string.IsNullOrEmpty(_www.text))
			{
				Debuger.Log("_www.text: "+ _www.text);

				LitJson.JsonData _data = LitJson.JsonMapper.ToObject(_www.text);
				
				string errcode = _data["errcode"][0].ToString();
				
				// Only errcode 0 changes state: it persists the flag, hides the button, and
				// replaces RegisteredPage1 with RegisteredPage2.
				if(errcode == "0")
				{
					Debuger.Log("赠送成功");
					//赠送成功
					PlayerPrefs.SetInt(registerFlag, 1);
					isRegister = true;

					ARBodyMenuUI.Instance.UIRoot.FindChild("Sea/Part_4_More/Page_2_EarlyEducation/Registered_button").gameObject.SetActive(false);
					
					ARBodyMenuUI.Instance.UIRoot.FindChild("Sea/RegisteredPage1").gameObject.SetActive(false);
					ARBodyMenuUI.Instance.UIRoot.FindChild("Sea/RegisteredPage2").gameObject.SetActive(true);
				}
			}
		}

		_www = null;
	}
}
