/*
 * Keeps a scene-wide reference to the instance, set in Awake and cleared in OnDestroy, and offers
 * a helper that deactivates each GameObject in a list.
 */
using UnityEngine;
using System.Collections.Generic;

public class CommonUIManager : MonoBehaviour {

    # region 单例

    public static CommonUIManager Instance = null;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        Instance = null;
    }

    #endregion
    
    /// <summary>
    /// 隐藏具有多个子对象节点物体的方法
    /// </summary>
    /// <param name="transList">需要隐藏的对象</param>
    /// 使用方法：
    /// cookTran = GameObject.Find("Cook").transform;//获取父物体
    ///	CommonUIManager.Instance.HideChildGameObj(new List<GameObject>(){cookTran.FindChild("Ingredient1").gameObject, cookTran.FindChild("Ingredient2").gameObject});//隐藏子对象
    ///
    public void HideChildGameObj(List<GameObject> transList) {
        // A null list throws, and a null entry throws when it is reached, after the entries before
        // it are already hidden.
        foreach (GameObject trans in transList) {
            trans.SetActive(false);
        }
    }

}
