/*
 * Plays a one-shot sound effect. The text of the argument before the first underscore names a clip
 * under Resources/AREffectSounds. A scene object called SoundSpeaker is cloned under
 * StaticGameObject to play that clip, and the clone is destroyed once the clip's length has
 * passed.
 */
using UnityEngine;

/// <summary>
/// 提供方法给 AnimatorFrameCtrl 调用
/// </summary>
public class AnimatorFrameCtrl : MonoBehaviour 
{

	
	// Use this for initialization
	void Start() 
	{
		
	}
	
	// Update is called once per frame
	void Update() 
	{
		
	}
	
	void PlayAniStratEffectSound(string audioClipAndPlayerName)//调入名字到Resources/AREffectSounds取到音频
    {
        string[] audioNameList = audioClipAndPlayerName.Split('_');
        AudioClip effectAudio = Resources.Load<AudioClip>("AREffectSounds/"+audioNameList[0]);//调入名字到Resources/AREffectSounds取到音频
        // A missing clip only logs and returns, so no speaker is created.
        if(effectAudio == null)
        {
            Debuger.Log("Resources没有该音频文件");
            return;
        }
        GameObject SoundSpeakerPrefab = GameObject.Find("SoundSpeaker");//获取预制体SoundSpeaker(包含：AudioSource)
        GameObject Speaker = Instantiate(SoundSpeakerPrefab);//克隆SoundSpeaker
        Speaker.transform.parent = GameObject.Find("StaticGameObject").transform;//父物体
        // "Door_Speaker1" names the clone Speaker1, while "Door" alone names it after the clip.
        if(audioNameList.Length > 1 && audioNameList[1] != null)
        {
        	Speaker.name = audioNameList[1];//重命名
        }
        else{
        	Speaker.name = audioNameList[0];//重命名
        }
		
        float effectVoiceLength = effectAudio.length;
        Speaker.GetComponent<AudioSource>().clip = effectAudio;//将音频放入深克隆对象中
		Speaker.GetComponent<AudioSource>().Play();

		Destroy(Speaker, effectVoiceLength);
    }
}
