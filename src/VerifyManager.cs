/*
 * Shows a modal page that runs an action only after the finger button is held for three seconds; a
 * close button hides the page and runs an optional close action. Awake finds both buttons and
 * sends their presses to PressTypeBtn, which starts or resets the timer that Update advances.
 * ShowVerifyPage depends on Awake having already set Instance.
 */
using UnityEngine;
using System;

public class VerifyManager : MonoBehaviour {

	static VerifyManager Instance;

	GameObject fingerBtn;
	GameObject closeBtn;

	GameObject mainPage;

	Action callBack;
	Action closeCallBack;

	bool pressStart;
	float pressTime;

	void Awake()
	{
		Instance = this;
		fingerBtn = gameObject.transform.FindChild("Main/FingerBtn").gameObject;
		closeBtn = gameObject.transform.FindChild("Main/CloseBtn").gameObject;
		mainPage = closeBtn.transform.parent.gameObject;

		UIEventListener.Get(fingerBtn).onPress = PressTypeBtn;
		UIEventListener.Get(closeBtn).onPress = PressTypeBtn;
	}

	void OnDestroy()
	{
		Instance = null;
	}

	void Update()
	{
		if(pressStart)
		{
			pressTime += Time.deltaTime;
			
			// At 60 fps, for example, the callback fires after about 180 frames of holding;
			// releasing earlier resets pressTime to 0.
			if(pressTime >= 3)
			{
				if(callBack != null)
				{
					callBack();
				}

				pressTime = 0;
				pressStart = false;

				mainPage.SetActive(false);
			}
		}
	}

	void PressTypeBtn(GameObject g, bool state)
	{
		if(state)
		{
			if(g.name == "FingerBtn")
			{
				pressStart = true;
				pressTime = 0;
			}
			
			if(g.name == "CloseBtn")
			{
				mainPage.SetActive(false);
				pressStart = false;
				pressTime = 0;

				if(closeCallBack != null)
				{
					closeCallBack();
				}
			}
		}
		else
		{
			if(g.name == "FingerBtn")
			{
				pressStart = false;
				pressTime = 0;
			}
		}
	}

	public static void ShowVerifyPage(Action CallBack, Action CloseCallBack = null)
	{
		Instance.mainPage.SetActive(true);
		Instance.callBack = CallBack;
		Instance.closeCallBack = CloseCallBack;
	}
}
