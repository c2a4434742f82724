/*
 * Holds the inspector settings for one scene: spine objects, background music, event objects, the
 * idle animation name and the list of step sequences.
 */
using System.Collections.Generic;
using UnityEngine;

public class SAConfig : MonoBehaviour
{
	public Transform spineScript = null;
	public Transform spineGroup = null;

	public AudioClip bgMusic = null;
	public List<Transform>eventSK;

	// 完整的动作列表 // 序列化重载列表
	[SerializeField]
	public List<SASequence>sAConfig;
	public string idleAniName;

	public string configName = "SAConfig-注意修改文件名字";
	public SAConfig(){

	}
}
