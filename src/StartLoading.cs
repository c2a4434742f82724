/*
 * Waits 3 s, then loads loadName in the background with activation held. Update raises a counter
 * by one per frame toward the real progress; once loading reaches 0.9, an attached AudioSource
 * that is still playing holds the counter at 95 until it stops. The counter reaching 100 activates
 * the scene.
 */
using System.Collections;
using UnityEngine;

public class StartLoading : MonoBehaviour
{
    private int currentProgress;
    private AsyncOperation asyncOperation = null;

    public string loadName = "ARBodyMenu";

    private IEnumerator Start()
    {
        yield return new WaitForSeconds(3.0f);

        asyncOperation = Application.LoadLevelAsync(loadName);
        asyncOperation.allowSceneActivation = false;
        yield return asyncOperation;

    }

    void Update()
    {
        LoadProgress();
    }

    void LoadProgress()
    {
        if (asyncOperation == null) return;

        uint tmpProgress;
        if (asyncOperation.progress < 0.9F)//如果进度小于0.9
            tmpProgress = (uint)((asyncOperation.progress) * 100);
        else if (GetComponent<AudioSource>())
        {
            if (!GetComponent<AudioSource>().isPlaying)
                tmpProgress = 100;
            else
                tmpProgress = 95;
        }
        else
            tmpProgress = 100;

        if (currentProgress < tmpProgress) currentProgress++;

        if (currentProgress == 100)
        {
            asyncOperation.allowSceneActivation = true;
        }
    }
}
