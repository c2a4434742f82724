/*
 * Runs configured step sequences for a page of Spine characters. StartSAAni picks one entry of the
 * page's SAConfig, resets its counters and hands it to GoOnSAStep, which starts a batch of
 * consecutive steps as parallel PlaySAStep coroutines. Each finished step removes itself from
 * undoneStep, and the step that empties that list starts the next batch. The step handlers show,
 * hide, move, rotate and animate children of SpineGroup, play sounds, fade materials and switch
 * SAFish objects. When the completed-step counter reaches the sequence length, both events fire
 * and the idle animation starts; outside AR, Start also places the camera, hooks Spine events to
 * effect sounds and starts background music.
 */
using UnityEngine;
using System.Collections;
using Spine.Unity;
using System.Collections.Generic;

public class SASeq : MonoBehaviour
{
    /// <summary>
    /// Cached by Instance and cleared in OnDestroy, so a new scene looks the component up again.
    /// </summary>
    private static SASeq _instance;
    /// <summary>
    /// Page root whose children SpineScript (holding the SAConfig) and SpineGroup (holding the
    /// animated objects) are found by name.
    /// </summary>
    public Transform pageObj;
    [HideInInspector]
    public Transform mainCamera;
    [HideInInspector]
    public Transform spineScript;
    [HideInInspector]
    public Transform spineGroup;
    public delegate void OnSAAniComplete();
    public delegate void OnSAAniCancel();
    /// <summary>
    /// EndSAAni raises both events together, one after the other, when a sequence finishes.
    /// </summary>
    public event OnSAAniComplete onSAAniComplete;
    public event OnSAAniCancel onSAAniCancel;

    public SAConfig sAConfig;
    /// <summary>
    /// When false, Start places the camera, hooks Spine events and starts background music; when
    /// true, Start does nothing.
    /// </summary>
    public bool isAR;
    /// <summary>
    /// Set by the 0 key and cleared when a sequence ends or by WaitDelayTime; while it is true the
    /// 0 key does not restart the entrance sequence.
    /// </summary>
    public bool isPlaySA;
    /// <summary>
    /// Selects the entry of sAConfig.sAConfig being driven. Every running step reads it when it
    /// finishes, so starting another sequence mid-run sends the remaining steps' bookkeeping to the
    /// new entry.
    /// </summary>
    public int sAAniIndex = 1;
    /// <summary>
    /// Multiplier applied to the speed of every MoveTo step.
    /// </summary>
    public float moveSpeedRate = 1.0f;

    /// <summary>
    /// Finds the ScriptsManager object and returns its SASeq, adding the component if it is
    /// missing; returns null while no such object exists.
    /// </summary>
    public static SASeq Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject obj = GameObject.Find("ScriptsManager");
                if (obj != null)
                {
                    _instance = obj.GetComponent<SASeq>();
                    if (_instance == null)
                    {
                        _instance = obj.AddComponent<SASeq>();
                    }
                }
            }
            return _instance;
        }
    }
    void Awake()
    {
    }
    void Start()
    {
        if (!isAR)
        {
            mainCamera = GameObject.Find("Main Camera").transform;
            // Puts the camera at a fixed offset from the page, for example a page at (10,0,0)
            // gives a camera at (11,5,-20).
            mainCamera.localPosition = pageObj.localPosition + new Vector3(1f, 5f, -20f);

            SAConfig sAconfig = pageObj.FindChild("SpineScript").GetComponent<SAConfig>();
            // Each listed skeleton's Spine events can now trigger effect sounds through
            // HandleEvent.
            AddHandleEvent(sAconfig.eventSK);
            StartPageBGMusic(sAconfig.bgMusic);
        }
    }
    void OnDestroy()
    {
        _instance = null;
    }
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Alpha0) || Input.GetKeyDown(KeyCode.Keypad0))
        {
            if (!isPlaySA)
            {
                // Turning the group off and on again makes its components go through OnDisable and
                // OnEnable before the entrance sequence starts.
                pageObj.FindChild("SpineGroup").gameObject.SetActive(false);
                pageObj.FindChild("SpineGroup").gameObject.SetActive(true);

                isPlaySA = true;         
                PlayEffectVoice("Cartoon32", "Cartoon32", 1);
                StartSAAni(0);
            }
            // Runs on every 0 press, even when a sequence is already playing.
            ARBodyMain.Instance.curPage.EntranceComplete = true;
        }
        if (Input.GetKeyDown(KeyCode.Alpha1) || Input.GetKeyDown(KeyCode.Keypad1))
        {
            // Keys 1 and 2 are not guarded by isPlaySA and restart their sequence from the first
            // step.
            StartSAAni(1);
        }
        if (Input.GetKeyDown(KeyCode.Alpha2) || Input.GetKeyDown(KeyCode.Keypad2))
        {
            StartSAAni(2);
        }
    }
    public void StartSAAni(int Index)
    {
        spineScript = pageObj.Find("SpineScript");
        spineGroup = pageObj.Find("SpineGroup");
        sAAniIndex = Index;
        sAConfig = spineScript.GetComponent<SAConfig>();
        // currentStepIndex counts finished steps, so it starts at zero and ends at seq.Count.
        sAConfig.sAConfig[sAAniIndex].currentStepIndex = 0;
        sAConfig.sAConfig[sAAniIndex].undoneStep = new List<int>();
        GoOnSAStep(sAConfig.sAConfig[sAAniIndex].currentStepIndex, sAConfig.sAConfig[sAAniIndex].seq.Count);
    }
    /// <summary>
    /// Starts the next batch from index. Steps are added while their startNextStep is true; the
    /// first step with it false closes the batch. For five steps flagged true, true, false, true,
    /// false, the first call runs steps 0 to 2 and sets goOnstartStepIndex to 3, and the later call
    /// runs steps 3 and 4.
    /// </summary>
    public void GoOnSAStep(int index, int total)
    {
        // If no step in range has startNextStep false, the batch reaches the end of the sequence.
        // When index equals total, nothing is started.
        sAConfig.sAConfig[sAAniIndex].goOnstartStepIndex = total;
        for (int i = index; i < total; i++)
        {
            SAStepData tempSAStepData = sAConfig.sAConfig[sAAniIndex].seq[i];
            sAConfig.sAConfig[sAAniIndex].undoneStep.Add(i);
            if (!tempSAStepData.startNextStep)
            {
                sAConfig.sAConfig[sAAniIndex].goOnstartStepIndex = i + 1;
                break;
            }
        }
        // All steps of the batch are started in the same frame and run in parallel, each with its
        // own delay.
        for (int i = index; i < sAConfig.sAConfig[sAAniIndex].goOnstartStepIndex; i++)
        {
            SAStepData tempSAStepData = sAConfig.sAConfig[sAAniIndex].seq[i];
            StartCoroutine(PlaySAStep(tempSAStepData, i));
        }
    }
    /// <summary>
    /// Waits the step's own delay, then waits for the coroutine of its operation type, so the step
    /// counts as done only when that handler ends.
    /// </summary>
    public IEnumerator PlaySAStep(SAStepData sAStepData, int stepIndex)
    {
        Debuger.Log("SA动画播放！" + stepIndex);
        yield return new WaitForSeconds(sAStepData.thisStepDelayTime);

        operate operateType = sAStepData.stepType;
        switch (operateType)
        {
            case operate.Op_None:
                {
                    yield return new WaitForEndOfFrame();
                    break;
                }
            case operate.Op_DelayTime:
                {
                    SADelayTime del = sAStepData.delayTime;
                    yield return StartCoroutine(DelayTime(del.time));
                    break;
                }
            case operate.Op_Appear:
                {
                    SAAppear app = sAStepData.appear;

                    yield return StartCoroutine(AppearObj(app.appearObj, "Obj", app.appearPos, app.appearRota, app.appearScale));
                    break;
                }
            case operate.Op_Disappear:
                {
                    SADisappear dis = sAStepData.disapper;
                    yield return StartCoroutine(DisappearObj(dis.disappearObj.name));
                    break;
                }
            case operate.Op_PlaySpineAni:
                {
                    SAPlaySpineAni pla = sAStepData.playSpineAni;
                    yield return StartCoroutine(PlaySpineAni(pla.spineObj, pla.spineObjS, pla.layer, pla.skin, pla.aniName, pla.loop, pla.playTime, pla.playCount, pla.speed, pla.delayTime, stepIndex));
                    break;
                }
            case operate.Op_Move:
                {
                    SAMove mov = sAStepData.move;
                    yield return StartCoroutine(MoveTo(mov.moveObj.name, mov.spineAniName, mov.targetPos, mov.speed, mov.spineAniSpeed));
                    Debuger.Log("SAMov----------------------------------------------！" + stepIndex);
                    break;
                }
            case operate.Op_Rotate:
                {
                    SARotate rot = sAStepData.rotate;
                    if(rot.rotateType == SARotate.RotateType.TargetRotate)
                    {
                        yield return StartCoroutine(TargetRotateIE(rot.rotateObj.name, rot.targetRotate, rot.speed));
                    }
                    else if (rot.rotateType == SARotate.RotateType.TargetEuler)
                    {
                        yield return StartCoroutine(TargetEulerIE(rot.rotateObj.name, rot.targetRotate, rot.speed));
                    }
                    else 
                    {
                        yield return StartCoroutine(SetEulerIE(rot.rotateObj.name, rot.targetRotate));
                    }
                    break;
                }
            case operate.Op_PlaySound:
                {
                    SAPlaySound sou = sAStepData.playSound;
                    yield return StartCoroutine(PlaySound(sou.sound.name, sou.delayTime, sou.volume));
                    Debuger.Log("Op_PlaySound----------------------------------------------！" + stepIndex);
                    break;
                }
            case operate.Op_PlayEffectSound:
                {
                    SAPlayEffectSound eff = sAStepData.playEffectSound;
                    yield return StartCoroutine(PlayEffectVoiceSound(eff.effectSound.name, eff.effectSound.name,eff.volume, eff.loopCount, eff.delayTime));
                    Debuger.Log("Op_PlayEffectSound----------------------------------------------！" + stepIndex);
                    break;
                }
            case operate.Op_PlayUnityAni:
                {
                    SAPlayUnityAni plaUA = sAStepData.playUnityAni;
                    yield return StartCoroutine(PlayUnityAni(plaUA.aniObj, plaUA.aniName, plaUA.time));
                    break;
                }
            case operate.Op_ChangeShader:
                {
                    SAChangeShader cha = sAStepData.changeShader;
                    yield return StartCoroutine(ChangeShaderColor(cha.shaderName, cha.fromColor, cha.toColor, cha.shaderObj));
                    break;
                }
            case operate.Op_FreeObjState:
                {
                    SAFreeObjState fre = sAStepData.freeObjState;
                    yield return StartCoroutine(ChangeFreeObjsState(fre.isFree, fre.isNeedRotate, fre.freeObj));
                    break;
                }
        }
        // Each step advances currentStepIndex exactly once, when it ends. The sequence counts as
        // finished only when this counter reaches seq.Count.
        Debuger.Log("SA动画播放XX！" + stepIndex);
        sAConfig.sAConfig[sAAniIndex].currentStepIndex++;
        Debuger.Log("SA动画播放XXYYYYYYYYYYY！" + stepIndex + "-" + sAConfig.sAConfig[sAAniIndex].currentStepIndex);
        sAConfig.sAConfig[sAAniIndex].undoneStep.Remove(stepIndex);
        // Only the last step of a batch to finish sees an empty list, and it starts the next batch
        // from goOnstartStepIndex.
        if (sAConfig.sAConfig[sAAniIndex].undoneStep.Count == 0)
        {
            GoOnSAStep(sAConfig.sAConfig[sAAniIndex].goOnstartStepIndex, sAConfig.sAConfig[sAAniIndex].seq.Count);
        }
        // After the final batch, GoOnSAStep is called with index equal to total and starts
        // nothing, so this check ends the sequence.
        if (sAConfig.sAConfig[sAAniIndex].currentStepIndex >= sAConfig.sAConfig[sAAniIndex].seq.Count)
        {
            isPlaySA = false;
            EndSAAni();
            PlayIdleAnimation();
            Debuger.Log("SA动画播放完毕！");
            // Only sequence 1 shows the click prompt when it ends.
            if (sAAniIndex == 1)
            {
                ARBodyMain.Instance.ShowClick(true);
            }
        }
    }

    /// <summary>
    /// Takes the third underscore-separated part of the page name as the character name. For a page
    /// named A_B_Cat, it looks for SpineGroup/Cat/Ani/Cat_S and loops idleAniName on track 0, but
    /// only if that skeleton has such an animation.
    /// </summary>
    private void PlayIdleAnimation()
    {
        if (pageObj.name.Split('_').Length >= 3)
        {
            string idleObjName = pageObj.name.Split('_')[2];

            Debuger.Log("idleObjName:" + idleObjName);
            Transform idleObj = pageObj.transform.FindChild("SpineGroup/"+idleObjName+"/Ani/" + idleObjName + "_S");
            if (idleObj != null)
            {
                if (sAConfig.idleAniName != string.Empty)
                {
                    if (idleObj.GetComponent<SkeletonAnimation>().state.Data.skeletonData.FindAnimation(sAConfig.idleAniName) != null)
                    {
                        idleObj.GetComponent<SkeletonAnimation>().state.SetAnimation(0, sAConfig.idleAniName, true);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Unlike DelayTime, clears isPlaySA once the wait is over.
    /// </summary>
    public IEnumerator WaitDelayTime(float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        isPlaySA = false;
    }
    public IEnumerator DelayTime(float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
    }
    /// <summary>
    /// Activates the object and sets its local position, rotation and scale in one go, then lets
    /// the frame end.
    /// </summary>
    public IEnumerator AppearObj(GameObject obj, string objName, Vector3 pos, Vector3 rota, Vector3 scale)
    {
        obj.SetActive(true);
        obj.transform.localPosition = pos;
        obj.transform.localEulerAngles = rota;
        obj.transform.localScale = scale;
        yield return new WaitForEndOfFrame();
    }
    public IEnumerator DisappearObj(string objName)
    {
        // The configured object's name is looked up as a direct child of spineGroup.
        GameObject obj = spineGroup.FindChild(objName).gameObject;
        obj.SetActive(false);
        yield return new WaitForEndOfFrame();
    }
    /// <summary>
    /// If no SkeletonAnimation is given, uses the one at &lt;name&gt;/Ani/&lt;name&gt;_S under
    /// spineGroup, named after gameObj. The wait is the longest of time and duration times
    /// playCount, divided by speed.
    /// </summary>
    public IEnumerator PlaySpineAni(GameObject gameObj, SkeletonAnimation spine, int layer, string skin, string aniName, bool loop = false,
      float time = 0, int playCount = 1, float speed = 1, float delayTime = 0, int index = 0)
    {
        yield return new WaitForSeconds(delayTime);
        if (spine == null)
        {
            if (!gameObj)
            {
                Debuger.LogWarning("Spine物体不存在！指定Obj也未选择！");
            }
            spine =  spineGroup.FindChild(gameObj.name + "/Ani/" + gameObj.name + "_S").GetComponent<SkeletonAnimation>();
        }
        spine.GetComponent<MeshRenderer>().sortingOrder = layer;
        if (skin != string.Empty)
        {
            spine.skeleton.SetSkin(skin);
        }
        spine.timeScale = speed;
        // More than one play needs a looping track; a single play keeps the given loop flag.
        if (playCount > 1)
        {
            loop = true;
        }
        spine.state.SetAnimation(0, aniName, loop);
        if (time == 0)
        {
            time = spine.skeleton.data.FindAnimation(aniName).duration;
        }
        else
        {
            if (playCount < 0)
            {
                playCount = 1;
            }
        }
        // Example: a 2 s animation with time 0, playCount 3 and speed 2 gives time 2, then max(2,
        // 6) = 6, then 3 s of waiting.
        time = Mathf.Max(time, spine.skeleton.data.FindAnimation(aniName).duration * playCount);
        time /= speed;
        Debuger.Log("time: " + time + "  indexcount: " + index);
        yield return new WaitForSeconds(time);
    }
    public IEnumerator PlaySound(string audioName, float delayTime, float volume = 1.0f)
    {
        Debuger.Log("delayTime:" + delayTime);
        yield return new WaitForSeconds(delayTime);
        // The clip comes from PublicResPool.totalSoundsDic by name. The volume is set on the
        // shared speaker and is not restored afterwards.
        AudioClip audioClip = PublicResPool.totalSoundsDic[audioName];
        SoundManager.Instance.soundSpeaker.volume = volume;
        SoundManager.Instance.PlaySound(audioClip);
    }
    /// <summary>
    /// Plays an effect clip from Resources/AREffectSounds on a clone of the SoundSpeaker object and
    /// returns as soon as playback starts, so the step does not wait for the sound.
    /// </summary>
    public IEnumerator PlayEffectVoiceSound(string audioClipstr, string speakerName, float volume = 1, int isLoop = 1, float delayTime = 0)
    {
        Debuger.Log("delayTime:" + delayTime);
        yield return new WaitForSeconds(delayTime);
        AudioClip audioClip = Resources.Load<AudioClip>("AREffectSounds/" + audioClipstr);
        if (audioClip == null)
        {
            Debuger.LogError("Resources没有该音频文件");
        }
        else
        {
            GameObject insSpeaker = Instantiate(GameObject.Find("SoundSpeaker"));
            insSpeaker.transform.parent = GameObject.Find("StaticGameObject").transform;
            insSpeaker.name = speakerName;
            float acLength = audioClip.length;
            if (isLoop != 1)
            {
                insSpeaker.GetComponent<AudioSource>().loop = true;
            }
            insSpeaker.GetComponent<AudioSource>().clip = audioClip;
            insSpeaker.GetComponent<AudioSource>().volume = volume;
            insSpeaker.GetComponent<AudioSource>().Play();

            // isLoop works as a repeat count: a 1.5 s clip with isLoop 3 loops and is destroyed
            // after 4.5 s, so it is heard three times.
            Destroy(insSpeaker, acLength * isLoop);
        }
    }
    /// <summary>
    /// Turns the object by rotate relative to its current rotation, speed degrees per frame along
    /// the largest axis. For rotate (90,0,-45) and speed 10, the deltas are (1,0,-0.5) and the
    /// object turns (10,0,-5) each frame for nine frames.
    /// </summary>
    IEnumerator TargetRotateIE(string objName, Vector3 rotate, float speed)
    {
        GameObject obj = spineGroup.FindChild(objName).gameObject;
        float x = Mathf.Abs(rotate.x);
        float y = Mathf.Abs(rotate.y);
        float z = Mathf.Abs(rotate.z);
        float max = Mathf.Max(new float[] { x, y, z });
        // A zero rotation waits one frame; the loop below then does not run.
        if(max == 0)
        {
            yield return null;
        }
        float deltaX = 0;
        float deltaY = 0;
        float deltaZ = 0;
        if(rotate.x != 0)
        {
            deltaX = rotate.x / max;
        }
        if (rotate.y != 0)
        {
            deltaY = rotate.y / max;
        }
        if (rotate.z != 0)
        {
            deltaZ = rotate.z / max;
        }
        float countDown = Mathf.Abs(max);
        while (countDown > 0)
        {
            // The last step is cut to what is left, so the turn ends on the given amount.
            float step = Mathf.Min(speed, countDown);
            obj.transform.Rotate(new Vector3(step * deltaX, step * deltaY, step * deltaZ));
            countDown -= step;
            yield return null;
        }
    }
    /// <summary>
    /// Eases the local Euler angles toward an absolute target until each axis is within 0.1
    /// degrees.
    /// </summary>
    IEnumerator TargetEulerIE(string objName, Vector3 rotate, float speed)
    {
        Transform obj = spineGroup.FindChild(objName);
        if(obj == null)
        {
            Debug.LogError("Null obj! objName:" + objName);
        }
        // Read-back angles lie in 0..360, so the target is brought into that range too.
        rotate = new Vector3(Mathf.Repeat(rotate.x, 360f), Mathf.Repeat(rotate.y, 360f), Mathf.Repeat(rotate.z, 360f));
        while (true)
        {
            float offsetX = Mathf.Abs(obj.transform.localEulerAngles.x) - Mathf.Abs(rotate.x);
            float offsetY = Mathf.Abs(obj.transform.localEulerAngles.y) - Mathf.Abs(rotate.y);
            float offsetZ = Mathf.Abs(obj.transform.localEulerAngles.z) - Mathf.Abs(rotate.z);
            if (Mathf.Abs(offsetX) > 0.1f || Mathf.Abs(offsetY) > 0.1f || Mathf.Abs(offsetZ) > 0.1f)
            {
                // Each frame covers the fraction deltaTime*speed of the remaining gap, so the turn
                // slows near the end. The angles are blended as plain numbers, so going from 350
                // to 10 turns back through 340 degrees.
                obj.localEulerAngles = Vector3.Lerp(obj.localEulerAngles, rotate, Time.deltaTime * speed);
            }
            else
            {
                break;
            }
            yield return null;
        }
    }
    /// <summary>
    /// Sets the rotation at once and finishes after one frame.
    /// </summary>
    IEnumerator SetEulerIE(string objName, Vector3 rotate)
    {
        Transform obj = spineGroup.FindChild(objName);
        if (obj == null)
        {
            Debug.LogError("Null obj! objName:" + objName);
        }
        obj.transform.localEulerAngles = rotate;
        yield return null;
    }
    /// <summary>
    /// Moves the named child of spineGroup in a straight line to targetPos while its skeleton, at
    /// &lt;name&gt;/Ani/&lt;name&gt;_S, plays spineAniName in a loop.
    /// </summary>
    public IEnumerator MoveTo(string objName, string spineAniName, Vector3 targetPos, float speed, float spineAniSpeed = 1)
    {
        SkeletonAnimation spine =  spineGroup.FindChild(objName + "/Ani/" + objName + "_S").GetComponent<SkeletonAnimation>();
        GameObject moveObj = spineGroup.FindChild( objName).gameObject;
        spine.timeScale = spineAniSpeed;
        // A zero animation speed is treated as normal speed.
        if(spineAniSpeed == 0)
        {
            spine.timeScale = 1.0f;
        }
        if(spineAniName != string.Empty)
        {
            spine.state.SetAnimation(0, spineAniName, true);
        }
        while ((moveObj.transform.localPosition - targetPos).magnitude > 0.01f)
        {
            // Units per second are speed*moveSpeedRate: speed 2 with rate 1.5 covers 6 units in
            // about 2 s; the loop stops within 0.01 of the target.
            moveObj.transform.localPosition = Vector3.MoveTowards(moveObj.transform.localPosition, targetPos, Time.deltaTime * speed * moveSpeedRate);
            yield return new WaitForEndOfFrame();
        }
        // Only the time scale is reset; the looping animation keeps playing until something else
        // sets track 0.
        spine.timeScale = 1.0f;
        Debuger.Log("spineAniNameXXXXXXX------------------------: " + spineAniName);
    }
    /// <summary>
    /// Uses the Animator on obj or, if there is none, on its Ani child. If time is zero, waits for
    /// the length of the clip now on layer 0.
    /// </summary>
    public IEnumerator PlayUnityAni(GameObject obj, string aniName, float time)
    {
        Animator ani = obj.GetComponent<Animator>();
        if (ani == null)
        {
            ani = obj.transform.FindChild("Ani").GetComponent<Animator>();
        }
        ani.Play(aniName);
        // Animator.Play takes effect on the next update, so the clip info is read only after this
        // short wait.
        yield return new WaitForSeconds(0.001f);
        if(time == 0)
        {
            time =  ani.GetCurrentAnimatorClipInfo(0)[0].clip.length;
        }
        yield return new WaitForSeconds(time);
    }
    /// <summary>
    /// Called when a sequence ends; it fires both events.
    /// </summary>
    public void EndSAAni()
    {
        if (onSAAniComplete != null)
        {
            onSAAniComplete();
        }
        if (onSAAniCancel != null)
        {
            onSAAniCancel();
        }
    }
    /// <summary>
    /// StopAllCoroutines ends every step and helper coroutine started by this component, including
    /// running fades and move loops. Effect speaker clones still destroy themselves on their
    /// timers; StartSAAni resets the step bookkeeping later.
    /// </summary>
    public void StopSAAni()
    {
        this.StopAllCoroutines();
        if(sAConfig != null)
        {
            ResetHandleSK(sAConfig.eventSK);
        }
        if (SoundManager.Instance.soundSpeaker != null)
        {
            SoundManager.Instance.soundSpeaker.Stop();
        }
    }
    /// <summary>
    /// Clears track 0 of each listed character's skeleton at Ani/&lt;name&gt;_S.
    /// </summary>
    public void ResetHandleSK(List<Transform> eventSK)
    {
        foreach (Transform sk in eventSK)
        {
            SkeletonAnimation skspine = sk.FindChild("Ani/" + sk.name + "_S").GetComponent<SkeletonAnimation>();
            skspine.state.ClearTrack(0);
        }
    }
    /// <summary>
    /// Removing before adding keeps one subscription per skeleton when this runs more than once,
    /// since removing a handler that is not there does nothing.
    /// </summary>
    public void AddHandleEvent(List<Transform> eventSK)
    {
        foreach (Transform sk in eventSK)
        {
            SkeletonAnimation skspine = sk.FindChild("Ani/" + sk.name + "_S").GetComponent<SkeletonAnimation>();
            skspine.state.Event -= HandleEvent;
            skspine.state.Event += HandleEvent;
        }
    }
    public void ReduceHandleEvent(List<Transform> eventSK)
    {
        foreach (Transform sk in eventSK)
        {
            SkeletonAnimation skspine = sk.FindChild("Ani/" + sk.name + "_S").GetComponent<SkeletonAnimation>();
            skspine.state.Event -= HandleEvent;
        }
    }
    /// <summary>
    /// Spine events named ES_&lt;clip&gt; play that clip from AREffectSounds once at full volume;
    /// for example ES_Splash loads AREffectSounds/Splash. Events with other prefixes are ignored.
    /// </summary>
    public void HandleEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        string[] eventNames = e.Data.Name.Split('_');
        if (eventNames[0] == "ES")
        {
            StartCoroutine(PlayEffectVoiceSound(eventNames[1], eventNames[1], 1.0f));
        }
    }

    /// <summary>
    /// A missing clip is only logged, and the current background music is left alone.
    /// </summary>
    public void StartPageBGMusic(AudioClip audio)
    {
        if (audio == null)
        {
            Debug.Log("背景音频不存在！");
            return;
        }
        SoundManager.Instance.PlayBGMusic(audio);
    }
    /// <summary>
    /// Plays the clip at once, with no delay and with the clone's own volume.
    /// </summary>
    public void PlayEffectVoice(string audioClipstr, string speakerName, int isLoop = 1)
    {
        AudioClip audioClip = Resources.Load<AudioClip>("AREffectSounds/" + audioClipstr);
        if (audioClip == null)
        {
            Debug.Log("Resources没有该音频文件");
        }
        else
        {
            GameObject insSpeaker = Instantiate(GameObject.Find("SoundSpeaker"));
            insSpeaker.transform.parent = GameObject.Find("StaticGameObject").transform;
            insSpeaker.name = speakerName;
            float acLength = audioClip.length;
            if (isLoop != 1)
            {
                insSpeaker.GetComponent<AudioSource>().loop = true;
            }
            insSpeaker.GetComponent<AudioSource>().clip = audioClip;
            insSpeaker.GetComponent<AudioSource>().Play();

            Destroy(insSpeaker, acLength * isLoop);
        }
    }
    /// <summary>
    /// Starts one fade per object, one frame apart, without waiting for them. The step then lasts a
    /// fixed 10 s while the fades run on their own.
    /// </summary>
    public IEnumerator ChangeShaderColor(string shaderName, Color fromColor,Color toColor, List<GameObject> shaderObj)
    {
        foreach (GameObject obj in shaderObj)
        {
            GameObject skObj = obj.transform.FindChild("Ani/" + obj.name + "_S").gameObject;
            StartCoroutine(ChangeMaterialColor(skObj, shaderName, fromColor, toColor, 1.0f));
            yield return null;
        }
        // Fades still running after these 10 s go on after the step ends.
        yield return new WaitForSeconds(10.0f);
    }
    /// <summary>
    /// Gives each shared material of the renderer the named shader and fades it from fromColor to
    /// tarColor, one material after another.
    /// </summary>
    IEnumerator ChangeMaterialColor(GameObject oriObj, string shaderName, Color fromColor, Color tarColor,  float changeSpeed)
    {
        // These are shared materials, so every renderer using them changes too.
        Material[] shareMats = oriObj.GetComponent<MeshRenderer>().sharedMaterials;
        for (int i = 0; i < shareMats.Length; i++)
        {
            shareMats[i].shader = Shader.Find(shaderName);           
            shareMats[i].color = fromColor;
            while (true)
            {
                float absR = Mathf.Abs(shareMats[i].color.r - tarColor.r);
                float absG = Mathf.Abs(shareMats[i].color.g - tarColor.g);
                float absB = Mathf.Abs(shareMats[i].color.b - tarColor.b);
                float absA = Mathf.Abs(shareMats[i].color.a - tarColor.a);
                if (absR < 0.02f && absG < 0.02f && absB < 0.02f && absA < 0.02f)
                {
                    break;
                }
                else
                {
                    // Covers the fraction deltaTime*changeSpeed of the gap each frame. At speed 1
                    // and 60 frames per second, a full-range gap falls below 0.02 after about 230
                    // frames, nearly 4 s; the color then snaps to the target.
                    shareMats[i].color = Color.Lerp(shareMats[i].color, tarColor, Time.deltaTime * changeSpeed);
                }
                yield return null;
            }
            shareMats[i].color = tarColor;
            yield return null;
        }
    }
    /// <summary>
    /// Sets every skeleton material under the page, inactive ones included, back to the
    /// Spine/Skeleton shader.
    /// </summary>
    private void ResetShader()
    {
        // Removing itself first makes each subscription of this handler run only once.
        onSAAniComplete -= ResetShader;
        SkeletonAnimation[] skAnimations = pageObj.GetComponentsInChildren<SkeletonAnimation>(true);
        foreach (SkeletonAnimation skAni in skAnimations)
        {
            if(skAni.GetComponent<MeshRenderer>() != null)
            {
                int count = skAni.GetComponent<MeshRenderer>().sharedMaterials.Length;
                for (int i = 0; i < count; i++)
                {
                    skAni.GetComponent<MeshRenderer>().sharedMaterials[i].shader = Shader.Find("Spine/Skeleton");
                }
            }
        }
    }
    /// <summary>
    /// For every listed object that has SAFish, sets isNeedRotate and starts or stops it; objects
    /// without SAFish are skipped.
    /// </summary>
    public IEnumerator ChangeFreeObjsState(bool isFree, bool isNeedRotate, List<GameObject> freeObj)
    {
        // A null or empty list ends the step at once after logging.
        if(freeObj == null || freeObj.Count == 0)
        {
            Debug.LogError("Null freeObj!");
            yield break;
        }
        for (int i = 0; i < freeObj.Count; i++)
        {
            if(freeObj[i].GetComponent<SAFish>() != null)
            {
                SAFish saFish = freeObj[i].GetComponent<SAFish>();
                saFish.isNeedRotate = isNeedRotate;
                if (isFree)
                {
                    saFish.StartFish();
                }
                else
                {
                    saFish.StopFish();
                }
             }
        }
        yield return null;
    }

    
}
