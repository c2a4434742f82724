/*
 * A lazily created singleton that records the scene to load. Every load first opens the Loading
 * scene, whose ARLoadingUI reads next.
 */
using UnityEngine;

/// <summary>
/// 场景管理
/// </summary>
public class SceneManager
{
    public SceneConst current;
    public SceneConst prev;
    public SceneConst next;

    private static SceneManager instance = null;
    public static SceneManager Instance
    {
        get
        {
            if (instance == null) instance = new SceneManager();
            return instance;
        }
    }

    public void LoadSceneByName(string sceneName)
    {
        // The match is case-insensitive; a name matching no SceneConst value makes Enum.Parse
        // throw.
        SceneConst s = (SceneConst)System.Enum.Parse(typeof(SceneConst), sceneName, true);

        Instance.LoadScene(s);

        Debuger.Log("XXXXXXXXXXXXXX");
    }

    /// <summary>
    /// 加载场景
    /// </summary>
    public void LoadScene(SceneConst _next)
    {
        current = SceneConst.Loading;
        next = _next;
        Application.LoadLevel(current.ToString());

        Debuger.Log("YYYYYYYYYYYYY");
    }
}
