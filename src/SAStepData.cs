/*
 * Defines the serializable data for scripted steps. It holds an enum of step kinds and one payload
 * class per kind. SAStepData carries every payload next to its stepType, and SASequence groups
 * steps into an ordered list. Every class is marked Serializable, so Unity can store and edit them
 * inside SAConfig's sequence list in the inspector.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//动作类型
public enum operate
{
	/// <summary>
	/// Op_None is the first member and so the default stepType of a new step. Unity stores enum
	/// fields by number, so inserting or reordering members changes the kind of steps that are
	/// already saved.
	/// </summary>
	Op_None,
	Op_DelayTime,
	Op_Appear,
	Op_Disappear,
	Op_PlaySpineAni,
	Op_Move,
	Op_Rotate,
	Op_PlaySound,
	Op_PlayEffectSound,
	Op_PlayUnityAni,
	Op_ChangeShader,
	Op_FreeObjState,
}

[Serializable]
public class SADelayTime
{
	public float time = 0;
}

[Serializable]
public class SAAppear
{
	public GameObject appearObj = null;
	public Vector3 appearPos = Vector3.zero;
	public Vector3 appearRota = Vector3.zero;
	public Vector3 appearScale;
}

[Serializable]
public class SADisappear
{
	public GameObject disappearObj = null;
}

[Serializable]
public class SAPlayUnityAni
{
	public GameObject aniObj = null;
	public string aniName;
	public float time = 0;
}

[Serializable]
public class SAPlaySpineAni
{
	public GameObject spineObj = null;

	/// <summary>
	/// Typed as Spine's SkeletonAnimation component, so the inspector only accepts objects that
	/// carry one.
	/// </summary>
	public Spine.Unity.SkeletonAnimation spineObjS = null;

	public int layer = 0;

	public string skin;
	public string aniName;
	public bool loop;
	/// <summary>
	/// A newly created payload starts with these defaults, e.g. one play at normal speed with no
	/// delay.
	/// </summary>
	public int playCount = 1;
	public float playTime = 0;
	public float delayTime = 0;

	public float speed = 1f;
}

[Serializable]
public class SAMove
{
	public GameObject moveObj = null;
	public string spineAniName;
	public Vector3 targetPos = Vector3.zero;
	public float speed = 1f;
	public float spineAniSpeed = 1f;
}

[Serializable]
public class SARotate
{
	public enum RotateType
	{
		TargetRotate,   //目标角度
		TargetEuler  , //目标欧拉角
		SetEuler     ,  //设置欧拉角
	} 

	public GameObject rotateObj = null;
	public RotateType rotateType = RotateType.TargetRotate;
	public Vector3 targetRotate = Vector3.zero;
	public float speed = 1f;
}

[Serializable]
public class SAPlaySound
{
	public AudioClip sound = null;
	public float delayTime = 0;
	public int loopCount = 1;

	/// <summary>
	/// Range limits only the inspector slider; a value set from code is not clamped here.
	/// </summary>
	[Range(0.0f,1f)]
	public float volume = 1f;
}

[Serializable]
public class SAPlayEffectSound
{
	public AudioClip effectSound= null;
	public float delayTime = 0;
	public int loopCount = 1;

	[Range(0.0f,1f)]
	public float volume = 1f;
}

[Serializable]
public class SAChangeShader
{
	/// <summary>
	/// A single shader change can name several objects at once.
	/// </summary>
	public List<GameObject> shaderObj = null;
	public string shaderName = "Spine/SkeletonGraphic (Premultiply Alpha)";
	public Color fromColor = Color.white;
	public Color toColor = Color.white;
}

[Serializable]
public class SAFreeObjState
{
	/// <summary>
	/// Several objects share one pair of flags.
	/// </summary>
	public List<GameObject> freeObj;
	public bool isFree = true;
	public bool isNeedRotate = true;
}

//动作数据
[Serializable]
public class SAStepData
{// 注意序列化是否正确

	/// <summary>
	/// Hidden from the inspector but still serialized, because the field is public.
	/// </summary>
	[HideInInspector]
	public string index;
	//备注
	public string remark;
	//动作类型
	public operate stepType;
	//开始下一步
	public bool startNextStep;
	//下一步的等待时间
	public float thisStepDelayTime = 0;

	//延迟值
	public SADelayTime delayTime;
	//显示值
	public SAAppear appear;
	//隐藏值
	public SADisappear disapper;
	//播放spine动画值
	public SAPlaySpineAni playSpineAni;
	//移动值
	public SAMove move;
	//旋转值
	public SARotate rotate;
	//播放背景音乐
	public SAPlaySound playSound;
	//播放特效音乐
	public SAPlayEffectSound playEffectSound;
	//播放Unity动画2D
	public SAPlayUnityAni playUnityAni;
	//换shader
	public SAChangeShader changeShader;
	//环境物体状态
	public SAFreeObjState freeObjState;
	public SAStepData()
	{

	}
}

//片段序列
[Serializable]
public class SASequence
{
	/// <summary>
	/// Like SAStepData.index, this is hidden in the inspector yet still serialized.
	/// </summary>
	[HideInInspector]
	public string index;

	[HideInInspector]
	public List<int>undoneStep = null;

	public string remark;
	//继续播放时开始的Step
	public int goOnstartStepIndex = 100;
	//当前的Step
	public int currentStepIndex = 0;
	//片段序列里的数据
	public List<SAStepData>seq;
	public SASequence(){

	}
}
