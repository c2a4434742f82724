/*
 * Runs the Loading scene. It loads SceneManager.Instance.next in the background with activation
 * held back, while two coroutines animate a fish and dots. Each frame, LoadProgress moves a
 * display counter one step toward the real progress. At 100 it ends the animations and lets the
 * new scene activate after 0.1 s.
 */
using System.Collections;
using UnityEngine;

public class ARLoadingUI : MonoBehaviour
{
    private AsyncOperation asyn;

    private bool loadSceneFinish;
    private bool isAwake;

    private int currentProgress;

    public Transform fish;

    public int startPosX;
    public int targetPosX;

    void Start()
    {
        loadSceneFinish = false;
        isAwake = true;

        StartCoroutine(LoadScene());
        StartCoroutine(AniCtrl());
        StartCoroutine(PointCtrl());
    }

    private IEnumerator PointCtrl()
    {
        // Each 0.5 s tick, i at 1 to 3 shows Label1 to Label3; the fourth tick hides every dot and
        // restarts, so the cycle repeats every 2 s.
        Transform point = GameObject.Find("Loading").transform.FindChild("Label/Point");

        int i = 0;
        while (!loadSceneFinish)
        {
            i++;
            if (i > 3)
            {
                i = 0;
                foreach (Transform tra in point)
                {
                    tra.gameObject.SetActive(false);
                }
            }
            else
                point.FindChild("Label" + i).gameObject.SetActive(true);

            yield return new WaitForSeconds(0.5f);
        }

        yield return new WaitForSeconds(0);


    }

    private IEnumerator AniCtrl()
    {
        // Each step waits one length of the fish's current animator state, then moves it 130 units
        // right. For example, going from x = 0 to a target of 390 takes three steps.
        while (fish.localPosition.x < targetPosX)
        {
            float time = fish.FindChild("Loading1").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length;
            yield return new WaitForSeconds(time);
            fish.localPosition = new Vector3(fish.localPosition.x + 130, fish.localPosition.y, fish.localPosition.z);
        }

        yield return null;
    }

    // Update is called once per frame
    void Update()
    {
        LoadProgress();
    }

    IEnumerator LoadScene()
    {
        Debuger.Log("SceneManager.Instance.next: " + SceneManager.Instance.next);

        asyn = Application.LoadLevelAsync(SceneManager.Instance.next.ToString());
        // With activation held, progress stops at 0.9, which LoadProgress treats as complete.
        asyn.allowSceneActivation = false;
        yield return asyn;
    }

    IEnumerator AwakeScene()
    {
        yield return new WaitForSeconds(0.1f);

        asyn.allowSceneActivation = true;
        // Also stops the dot and fish coroutines.
        StopAllCoroutines();
    }

    void LoadProgress()
    {
        if (asyn == null || loadSceneFinish) return;

        uint tmpProgress;
        if (asyn.progress < 0.9F)//如果进度小于0.9
            tmpProgress = (uint)((asyn.progress) * 100);
        else
            tmpProgress = 100;

        // Adding one per frame means at least 100 frames pass even if the load finishes at once,
        // about 1.7 s at 60 fps.
        if (currentProgress < tmpProgress) currentProgress++;

        if (currentProgress == 100)
        {
            loadSceneFinish = true;

            StartCoroutine(AwakeScene());
        }
    }

}
