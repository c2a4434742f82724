/*
 * Drives the AR book scenes through the AppTest helpers and checks what the app does in them. A
 * test loads a scene and runs a script of newline-separated commands such as found, lost, tap,
 * press, hold, key, touch and wait. It then inspects scene objects, Player.CurrentScene,
 * singletons such as SASeq.Instance and the text in Output, where sounds, focus modes and shares
 * appear as log lines. Output only grows during a test, so several checks take Count before and
 * after a step and compare the two. Photos fills the album folder before a scene loads, Performed
 * brings the rabbit page past its entrance and performance, and one test builds its own objects
 * with Player.Build instead of loading a scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Spine.Unity;
using UnityEngine;
using Vuforia;
using Xunit;

namespace ARBodyTests
{
    // The book scenes: scene switches, recognised pages, their sequences, photos and the album.
    public class BookTests : AppTest
    {
        const string Book1 = "ARBook_1_HandsAndFeet";
        const string Rabbit = "Page_1_Rabbit/SpineGroup/Rabbit";

        /// <summary>
        /// This is the album folder under Device that the photo tests fill and where the camera
        /// test expects the saved photo.
        /// </summary>
        string Album => Path.Combine(Device, "DCIM", "ARBody");

        /// <summary>
        /// This is the rabbit's Spine animation on page 1. It is looked up again on each use, so it
        /// always comes from the scene that is loaded now.
        /// </summary>
        SkeletonAnimation Skeleton => Find(Rabbit + "/Ani/Rabbit_S").GetComponent<SkeletonAnimation>();

        static SASeq Seq => SASeq.Instance;

        int Count(string text)
        {
            // Counts non-overlapping occurrences from how much shorter Output gets without them:
            // for Output "Jump Jump" and text "Jump", (9 - 1) / 4 = 2.
            return (Output.Length - Output.Replace(text, "").Length) / text.Length;
        }

        // Book 1 with the rabbit's entrance and performance played.
        void Performed()
        {
            Load(Book1);
            // The 3 s wait covers both the entrance and the performance, which J13 shows are over
            // within 3 s of the find.
            Run("found Page_1_Rabbit\nwait 3");
        }

        // BrisaBex_1..number in the album folder but the missing ones.
        void Photos(int number, params int[] missing)
        {
            Directory.CreateDirectory(Album);
            for (int i = 1; i <= number; i++)
            {
                if (!missing.Contains(i))
                {
                    // Every photo is a copy of the same cover image, because only the file names
                    // matter. For Photos(12, 11, 2) this writes BrisaBex_1, 3 to 10, and 12.
                    File.Copy(Path.Combine(Application.dataPath, "Resources/UI/Book/Book1.png"), Path.Combine(Album, "BrisaBex_" + i + ".png"));
                }
            }
            // The counter is set to number even when that file is one of the missing ones, and J18
            // shows the album counting down from it.
            ScreenshotManager.ScreenShotNumber = number;
        }

        static string Texture(string path)
        {
            // Gives the name of the texture a UITexture shows, which tells which picture or cover
            // is on screen.
            return Find(path).GetComponent<UITexture>().mainTexture.name;
        }

        static bool[] Enabled(Transform t)
        {
            // Collects the enabled flags of every Renderer and then every Collider below t,
            // inactive children included. Tests look for false or true in the result to check that
            // all are on or all are off.
            return t.GetComponentsInChildren<Renderer>(true).Select(r => r.enabled).Concat(t.GetComponentsInChildren<Collider>(true).Select(c => c.enabled)).ToArray();
        }

        [Fact]
        public void J2_SceneSwitchShowsLoadingThenActivatesTheNextScene()
        {
            Load(Book1);
            // The name is given in lower case and still leads to ARBook_3_Mouth, as the final
            // checks show.
            SceneManager.Instance.LoadSceneByName("arbook_3_mouth");
            // The checks fall at 0.05, 0.55, 1.55 and 1.85 s after the request. So the fish moves
            // from x -520 to -390 in the first half second, and the switch to the target scene
            // lands between 1.55 and 1.85 s.
            Run("wait 0.05");
            Transform fish = Find("Loading/Fish").transform;
            Assert.Equal("Loading", Player.CurrentScene);
            Assert.True(Shown("Point/Label1"));
            Assert.False(Shown("Point/Label2"));
            Assert.Equal(-520, fish.localPosition.x);
            Run("wait 0.5");
            Assert.True(Shown("Point/Label2"));
            Assert.Equal(-390, fish.localPosition.x);
            Run("wait 1");
            Assert.False(Shown("Point/Label1"));
            Assert.Equal("Loading", Player.CurrentScene);
            Run("wait 0.3");
            Assert.Equal(SceneConst.ARBook_3_Mouth, SceneManager.Instance.next);
            Assert.Equal("ARBook_3_Mouth", Player.CurrentScene);
        }

        [Fact]
        public void J2_UnknownSceneNameThrows()
        {
            // A name that matches no scene throws ArgumentException rather than being ignored.
            Assert.Throws<ArgumentException>(() => SceneManager.Instance.LoadSceneByName("ARBook_2_Eyes"));
        }

        [Fact]
        public void J13_FoundPagePlaysEntranceAndPerformanceAndLostResetsIt()
        {
            Load(Book1);
            // Finding the page starts the page music and the entrance's Cartoon32 sound at once,
            // with the sequence playing from step 0.
            Run("found Page_1_Rabbit");
            Assert.Contains("Sound BGMusicSpeaker: Page", Output);
            Assert.Contains("Sound Cartoon32: Cartoon32", Output);
            Assert.True(Seq.isPlaySA);
            Assert.Equal(0, Seq.sAAniIndex);
            // By 1.6 s the entrance has handed over to the performance (index 1). By 3 s the
            // sequence has stopped, the rabbit idles, and a ClickObj clone sits under UI Root.
            Run("wait 1.6");
            Assert.Equal(1, Seq.sAAniIndex);
            Run("wait 1.4");
            Assert.False(Seq.isPlaySA);
            Assert.Equal("idle", Skeleton.AnimationName);
            Assert.NotNull(Find("UI Root/ClickObj(Clone)"));
            ARPage page = ARBodyMain.Instance.curPage;
            // The page is found again and then lost half a second into the replay. This clears the
            // music, the sequence, the animation and the current page, and resets the old page's
            // completion flags.
            Run("found Page_1_Rabbit\nwait 0.5\nlost Page_1_Rabbit");
            Assert.False(SoundManager.Instance.bGMusicSpeaker.isPlaying);
            Assert.False(Seq.isPlaySA);
            Assert.Null(Skeleton.AnimationName);
            Assert.Null(ARBodyMain.Instance.curPage);
            Assert.False(page.EntranceComplete || page.PerformComplete);
            // Counting jumps before and after shows that a new find plays the entrance from the
            // start again, adding one jump sound within 1 s.
            int jumps = Count("Sound Jump: Jump");
            Run("found Page_1_Rabbit\nwait 1");
            Assert.Equal(jumps + 1, Count("Sound Jump: Jump"));
        }

        [Fact]
        public void J14_TapAfterThePerformanceReplaysItAndRemovesTheHint()
        {
            Load(Book1);
            // A tap during the entrance leaves the entrance running at step 0.
            Run("found Page_1_Rabbit\ntap Page_1_Rabbit/Plane");
            Assert.Equal(0, Seq.sAAniIndex);
            Run("wait 3");
            // With the camera button under the pointer, the tap after the performance replays
            // nothing and the hint stays.
            UICamera.hoveredObject = Find("CameraBtn");
            Run("tap Page_1_Rabbit/Plane");
            Assert.False(Seq.isPlaySA);
            Assert.NotNull(NovicePrompt.Instance);
            // Clearing hoveredObject lets the next tap reach the page. The performance replays,
            // its RabbitSay sound plays a second time, and the hint goes away.
            UICamera.hoveredObject = null;
            Run("tap Page_1_Rabbit/Plane\nwait 0.05");
            Assert.True(Seq.isPlaySA);
            Assert.Equal(2, Count("Sound SoundSpeaker: RabbitSay"));
            Assert.Null(NovicePrompt.Instance);
        }

        [Theory]
        [InlineData(Book1, "Page_4_Gecko", "Smooth_4_Gecko")]
        [InlineData("ARBook_3_Mouth", "Page_1_WoodPecker", "Smooth_1_WoodPecker")]
        public void J15_SmoothedPageAppearsWithItsRenderersAndColliders(string book, string target, string smooth)
        {
            Load(book);
            // The object that appears on a find is the Smooth_ copy, looked up before the find,
            // not the tracked target itself.
            Transform page = Find(smooth).transform;
            Run("found " + target);
            Assert.Same(page, ARBodyMain.Instance.curPageObj);
            Assert.DoesNotContain(false, Enabled(page));
            Run("lost " + target);
            Assert.DoesNotContain(true, Enabled(page));
            Assert.Null(ARBodyMain.Instance.curPage);
            // With no ARPosSmoothing instance, finding the target again must still log no
            // exception.
            ARPosSmoothing.Instance = null;
            Run("found " + target);
            Assert.DoesNotContain("Exception:", Output);
        }

        [Fact]
        public void J15_SmoothedPageFollowsOnlyPastThreeUnitsOrTwoAndAHalfDegrees()
        {
            Load(Book1);
            Transform target = Find(Book1 + "/Page_4_Gecko").transform;
            // Each axis is tested at its own edge. Position x 3 and angle x 2.5 sit exactly on the
            // limits and are not followed, while y 3.1, z -4 and angle y 2.6 pass them. So one
            // Step gives (0, 3.1, -4) and (0, 2.6, 0).
            target.localPosition = new Vector3(3, 3.1f, -4);
            target.localEulerAngles = new Vector3(2.5f, 2.6f, 0);
            Player.Step();
            Transform smooth = Find("Smooth_4_Gecko").transform;
            Assert.Equal("(0.0, 3.1, -4.0)", smooth.localPosition.ToString());
            Assert.Equal("(0.0, 2.6, 0.0)", smooth.localEulerAngles.ToString());
        }

        [Fact]
        public void J16_AnotherBooksPageSwitchesToThatBook()
        {
            Load(Book1);
            // Finding a page of another book first shows ToAuthPage.
            Run("found Page_1_WoodPecker");
            Assert.True(Shown("ToAuthPage"));
            Transform woodpecker = Find("ARBook_3_Mouth/Page_1_WoodPecker").transform;
            // The second call checks that a repeated appearance starts no second switch: the
            // Switching cover for book 3 shows, and its sound is counted once.
            ARBodyMain.Instance.AppearPage(woodpecker);
            ARBodyMain.Instance.AppearPage(woodpecker);
            Assert.True(Shown("Switching"));
            Assert.Equal("Book3", Texture("Switching/Cover"));
            Assert.Equal(1, Count("Sound SoundSpeaker: ARBody_Mouth1"));
            LoadsAfterTwoSeconds(Book1, "ARBook_3_Mouth");
        }

        [Fact]
        public void J17_PhotoIsSavedAndShownWhileTrackingWaits()
        {
            Load(Book1);
            Run("found Page_1_Rabbit\npress CameraBtn");
            // While the screenshot is taken, the AR camera is stopped, the UI Root panel and
            // MainPanel are hidden, and the file is already in the album.
            Assert.False(CameraDevice.Instance.IsStarted || Find("UI Root").GetComponent<UIPanel>().enabled);
            Assert.False(Shown("MainPanel"));
            Assert.True(File.Exists(Path.Combine(Album, "BrisaBex_1.png")));
            // One frame later the camera and UI are back with the share page open, the shutter
            // sound has played, and the share picture is the captured texture named tex.
            Player.Step();
            Assert.True(CameraDevice.Instance.IsStarted && Find("UI Root").GetComponent<UIPanel>().enabled);
            Assert.True(Shown("MainPanel") && Shown("Title") && Shown("SharePage"));
            Assert.Contains("Sound DropShutter: DropShutter", Output);
            Assert.Equal("tex", Texture("SharePage/Picture"));
            // Music and the sequence stay off while the share page is open, even when the page is
            // found again.
            Assert.False(SoundManager.Instance.bGMusicSpeaker.isPlaying || Seq.isPlaySA);
            Run("found Page_1_Rabbit");
            Assert.False(SoundManager.Instance.bGMusicSpeaker.isPlaying);
            // The 3.1 s hold on FingerBtn completes the share, which is logged with type 2 and the
            // saved photo's path.
            Run("press SharePage/WeChatBtn\nhold FingerBtn 3.1");
            Assert.Matches("ShareSDK WeChat type 2 image .*DCIM/ARBody/BrisaBex_1.png", Output);
            // After closing, a new find hides Title and brings the music back.
            Run("press SharePage/CloseBtn\nfound Page_1_Rabbit");
            Assert.False(Shown("Title"));
            Assert.True(SoundManager.Instance.bGMusicSpeaker.isPlaying);
            // A save that ends after ScriptsManager is gone still restores the UI.
            UICamera.Notify(Find("CameraBtn"), "OnPress", true);
            UnityEngine.Object.Destroy(Find("ScriptsManager"));
            Run("wait 0.1");
            Assert.True(Shown("MainPanel") && Shown("Title"));
            Assert.DoesNotContain("Exception:", Output);
        }

        [Theory]
        [InlineData(12, "12 10 9 8 7 6 5 4 3")]
        [InlineData(3, "3 1")]
        public void J18_AlbumListsTheTenNewestPhotosSkippingMissingOnes(int number, string shown)
        {
            // Numbers 11 and 2 are missing. With 12 photos the album looks at the ten numbers 12
            // down to 3, skips 11 and lists nine, without reaching back to 1 to fill the gap. With
            // 3 it looks at 3, 2 and 1 and skips 2.
            Photos(number, 11, 2);
            Load("ARBodyAlbum");
            Run("wait 0.5");
            // Substring(9) drops the BrisaBex_ prefix, leaving each grid child's number in grid
            // order.
            Assert.Equal(shown, string.Join(" ", Find("AlbumPage/Grid").transform.Cast<Transform>().Select(t => t.name.Substring(9))));
        }

        [Fact]
        public void J18_AlbumPictureSharesAndHelpOpensTheWiki()
        {
            Photos(2);
            RegisterSYVEREL.isAuth = true;
            Load(Book1);
            // The album opens from the book scene, and pressing a picture shows that picture on
            // the share page.
            Run("press AlbumBtn\nwait 2\npress BrisaBex_2");
            Assert.Equal("ARBodyAlbum", Player.CurrentScene);
            Assert.False(Shown("HelpPage"));
            Assert.True(Shown("SharePage"));
            Assert.Equal("BrisaBex_2", Texture("SharePage/Picture"));
            Run("press WeChatBtn\nhold FingerBtn 3.1");
            Assert.Matches("ShareSDK WeChat type 2 image .*DCIM/ARBody/BrisaBex_2.png", Output);
            Assert.False(Shown("ShareFailurePage"));
            // With the file deleted, the Moments share is still logged but the failure page shows,
            // and YesBtn closes it.
            File.Delete(Path.Combine(Album, "BrisaBex_2.png"));
            Run("press MomentsBtn\nhold FingerBtn 3.1");
            Assert.Contains("ShareSDK WeChatMoments type 2", Output);
            Assert.True(Shown("ShareFailurePage"));
            Run("press YesBtn");
            Assert.False(Shown("ShareFailurePage"));
            Run("press SharePage/CloseBtn\npress HelpBtn");
            Assert.True(Shown("AlbumPage") && Shown("HelpPage"));
            Assert.False(Shown("SharePage"));
            // Help puts the Android setup texture on DownCardBtn, and holding it opens the wiki.
            Assert.Equal("PromptBoxSetUpAndroid", Texture("DownCardBtn"));
            Run("press DownCardBtn\nhold FingerBtn 3.1");
            Assert.Contains("OpenURL http://www.arbody-wiki.example/body_wiki/", Output);
            // ReturnBtn leads back to the book scene the album was opened from.
            Run("press AlbumPage/ReturnBtn\nwait 2");
            Assert.Equal(Book1, Player.CurrentScene);
        }

        [Fact]
        public void J18_ToAuthBtnStartsTheMenu()
        {
            Load("ARBodyAlbum");
            // From the album, ToAuthBtn reaches the menu within 3 s with VerificationPage1 open.
            Run("press ToAuthBtn\nwait 3");
            Assert.Equal("ARBodyMenu", Player.CurrentScene);
            Assert.True(Shown("VerificationPage1"));
        }

        [Fact]
        public void J19_ReturnBtnLoadsTheMenuThroughLoading()
        {
            Load(Book1);
            Run("press ReturnBtn");
            // The press goes straight to the Loading scene, and the menu follows within 2 s.
            Assert.Equal("Loading", Player.CurrentScene);
            Run("wait 2");
            Assert.Equal("ARBodyMenu", Player.CurrentScene);
        }

        [Fact]
        public void J20_SceneStartAndATapFocusOnceThenContinuously()
        {
            Load(Book1);
            // The load may already have logged continuous-mode lines, so only new ones are
            // counted. Trigger mode was set exactly once on start.
            int continuous = Count("FOCUS_MODE_CONTINUOUSAUTO");
            Assert.Equal(1, Count("FOCUS_MODE_TRIGGERAUTO"));
            // A second later the camera has gone back to continuous focus once more.
            Run("wait 1");
            Assert.Equal(continuous + 1, Count("FOCUS_MODE_CONTINUOUSAUTO"));
            // A touch sets trigger focus after 0.25 s but by 0.35 s, and continuous focus returns
            // within the next second.
            Run("touch\nwait 0.25");
            Assert.Equal(1, Count("FOCUS_MODE_TRIGGERAUTO"));
            Run("wait 0.1");
            Assert.Equal(CameraDevice.FocusMode.FOCUS_MODE_TRIGGERAUTO, CameraDevice.Instance.Mode);
            Run("wait 1");
            Assert.Equal(CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO, CameraDevice.Instance.Mode);
        }

        [Theory]
        [InlineData(1, 20)]
        [InlineData(2, 0)]
        public void J20_LongPressOrDoubleTapDoesNotFocus(int taps, int heldFrames)
        {
            Load(Book1);
            for (int tap = 1; tap <= taps; tap++)
            {
                // Each tap sends one touch per frame: frame 0 is Began, frames up to heldFrames
                // are Stationary, then Ended. For (1, 20) that is a 22-frame press; for (2, 0) it
                // is two quick Began and Ended taps with tapCount 1, then 2.
                for (int frame = 0; frame <= heldFrames + 1; frame++)
                {
                    Player.AddTouch(new Touch { phase = frame == 0 ? TouchPhase.Began : frame > heldFrames ? TouchPhase.Ended : TouchPhase.Stationary, tapCount = tap });
                    Player.Step();
                }
            }
            Run("wait 1");
            // Only the trigger from start-up is counted, so neither gesture set trigger focus.
            Assert.Equal(1, Count("FOCUS_MODE_TRIGGERAUTO"));
        }

        [Fact]
        public void J21_EntranceAndPerformanceStepsDoWhatTheySay()
        {
            Load(Book1);
            // At 0.05 s the entrance's first steps have run. The rabbit is shown at full scale,
            // jumping with the default skin, at sorting order 2.
            Run("found Page_1_Rabbit\nwait 0.05");
            Transform rabbit = Find(Rabbit).transform;
            Assert.True(rabbit.gameObject.activeSelf);
            Assert.Equal(Vector3.one, rabbit.localScale);
            Assert.Equal("jump", Skeleton.AnimationName);
            Assert.Equal("default", Skeleton.skeleton.Skin);
            Assert.Equal(2, Skeleton.GetComponent<MeshRenderer>().sortingOrder);
            // The jump sound comes by 0.65 s, and by 1.25 s the rabbit is walking partway to x 2.
            // By 1.65 s it stands at 2, waving in a loop at double speed, with RabbitSay played.
            Run("wait 0.6");
            Assert.Contains("Sound Jump: Jump", Output);
            Run("wait 0.6");
            Assert.Equal("walk", Skeleton.AnimationName);
            Assert.InRange(rabbit.localPosition.x, 0.1f, 1.9f);
            Run("wait 0.4");
            Assert.Equal(2, rabbit.localPosition.x);
            Assert.Contains("Sound SoundSpeaker: RabbitSay", Output);
            Assert.Equal("wave", Skeleton.AnimationName);
            Assert.Equal(2, Skeleton.timeScale);
            Assert.True(Skeleton.state.GetCurrent(0).Loop);
            // Turned by 180 in 30-degree frames while the batch's set to zero lands after the first.
            Run("wait 1.1");
            Assert.Equal(150, rabbit.localEulerAngles.y);
        }

        [Fact]
        public void J21_PlaySequenceStepsDoWhatTheySay()
        {
            Performed();
            // Key 2 starts the page's sequence 2. After 0.6 s the splash sound loops, the door
            // bell has rung, the fish is stopped, the butterfly is hidden, and the rabbit is
            // partway through its turn.
            Run("key 2\nwait 0.6");
            Transform rabbit = Find(Rabbit).transform;
            Assert.Equal(2, Seq.sAAniIndex);
            Assert.True(Find("StaticGameObject/Splash").GetComponent<AudioSource>().loop);
            Assert.Contains("Sound Door: Bell", Output);
            Assert.False(Find("SpineGroup/Fish").GetComponent<SAFish>().enable);
            Assert.False(Shown("SpineGroup/Butterfly"));
            Assert.InRange(rabbit.localEulerAngles.y, 91, 179);
            // The splash object lasts at least 1.5 s and is gone by 2.1 s.
            Run("wait 0.9");
            Assert.NotNull(Find("StaticGameObject/Splash"));
            Run("wait 0.6");
            Assert.Null(Find("StaticGameObject/Splash"));
            // By 10.1 s the sequence is over. The rabbit is drawn black with the premultiplied
            // SkeletonGraphic shader, faces 90 degrees and idles, and no hint is shown.
            Run("wait 8");
            Material material = Skeleton.GetComponent<MeshRenderer>().sharedMaterials[0];
            Assert.Equal("Spine/SkeletonGraphic (Premultiply Alpha)", material.shader.name);
            Assert.Equal(Color.black, material.color);
            Assert.InRange(rabbit.localEulerAngles.y, 89.9f, 90.1f);
            Assert.Equal("idle", Skeleton.AnimationName);
            Assert.Null(NovicePrompt.Instance);
        }

        [Fact]
        public void J21_KeysZeroAndOneReplayEntranceAndPerformance()
        {
            Performed();
            // Key 1 replays the performance at once, so RabbitSay is counted twice.
            Run("key 1\nwait 0.05");
            Assert.Equal(1, Seq.sAAniIndex);
            Assert.Equal(2, Count("Sound SoundSpeaker: RabbitSay"));
            // Key 0 pressed twice replays the entrance only once more, giving two Cartoon32 sounds
            // in all, counting the first entrance.
            Run("wait 1.5\nkey 0\nkey 0");
            Assert.Equal(0, Seq.sAAniIndex);
            Assert.True(Seq.isPlaySA);
            Assert.Equal(2, Count("Sound Cartoon32: Cartoon32"));
        }

        [Fact]
        public void J21_OutsideARTheCameraSitsAboveThePageAndItsMusicStarts()
        {
            Player.LoadScene("Start");
            Player.LoadScene(Book1);
            // With isAR off and pageObj set, one Step places the camera at a fixed offset from the
            // page and starts the page music. A page at (1, 2, 3) gives a camera at (2, 7, -17),
            // an offset of (1, 5, -20).
            Seq.isAR = false;
            Seq.pageObj = Find(Book1 + "/Page_1_Rabbit").transform;
            Seq.pageObj.localPosition = new Vector3(1, 2, 3);
            Player.Step();
            Assert.Equal("(2.0, 7.0, -17.0)", Find("Main Camera").transform.localPosition.ToString());
            Assert.Contains("Sound BGMusicSpeaker: Page", Output);
        }

        [Fact]
        public void J21_StepsRunInBatchesSplitWhereStartNextStepIsFalse()
        {
            SASeq seq = null;
            // The last batch has no unflagged step, and its move outlasts its delay.
            SASequence sequence = new SASequence
            {
                seq = new[] { true, true, false, true, true }.Select(next => new SAStepData { stepType = operate.Op_DelayTime, startNextStep = next, delayTime = new SADelayTime { time = 1 } }).ToList()
            };
            // The objects are made inside Player.Build, and step 3 is replaced there because its
            // move needs the built Walker object.
            Player.Build(() =>
            {
                seq = new GameObject("ScriptsManager").AddComponent<SASeq>();
                seq.isAR = true;
                seq.pageObj = new GameObject("Page_1_Nobody").transform;
                SAConfig config = new GameObject("SpineScript").AddComponent<SAConfig>();
                config.transform.parent = seq.pageObj;
                config.sAConfig = new List<SASequence> { sequence };
                Transform parent = seq.pageObj;
                // The chain SpineGroup/Walker/Ani/Walker_S mirrors the rabbit's path with Walker
                // in place of Rabbit. The skeleton goes on Walker_S, and parent.parent.parent from
                // there is Walker.
                foreach (string name in new[] { "SpineGroup", "Walker", "Ani", "Walker_S" })
                {
                    GameObject child = new GameObject(name);
                    child.transform.parent = parent;
                    parent = child.transform;
                }
                parent.gameObject.AddComponent<SkeletonAnimation>();
                sequence.seq[3] = new SAStepData { stepType = operate.Op_Move, startNextStep = true, move = new SAMove { moveObj = parent.parent.parent.gameObject, spineAniName = "", targetPos = new Vector3(2, 0, 0) } };
            });
            int ends = 0;
            seq.onSAAniComplete += () => ends++;
            // A batch ends at the first step flagged false, so steps 0 to 2 start together and
            // step 3 is where the next batch begins.
            seq.StartSAAni(0);
            Assert.Equal(new[] { 0, 1, 2 }, sequence.undoneStep);
            Assert.Equal(3, sequence.goOnstartStepIndex);
            // After 1.05 s the three delays are done and steps 3 and 4 run. Step 4's delay ends a
            // second later while the move to x 2 is still running. The completion event fires
            // once, only after the move ends too and the index has reached 5.
            Run("wait 1.05");
            Assert.Equal(new[] { 3, 4 }, sequence.undoneStep);
            Run("wait 1");
            Assert.Equal(new[] { 3 }, sequence.undoneStep);
            Assert.Equal(0, ends);
            Run("wait 1");
            Assert.Empty(sequence.undoneStep);
            Assert.Equal(5, sequence.currentStepIndex);
            Assert.Equal(1, ends);
            Assert.DoesNotContain("Exception:", Output);
        }

        [Fact]
        public void J21_RotateStepsTurnEachAxisInProportionAndReachNegativeTargets()
        {
            Performed();
            Transform rabbit = Find(Rabbit).transform;
            rabbit.localEulerAngles = Vector3.zero;
            // The two added sequences take indices 3 and 4, after the page's own three.
            List<SASequence> sequences = Find("Page_1_Rabbit/SpineScript").GetComponent<SAConfig>().sAConfig;
            sequences.Add(new SASequence { seq = new List<SAStepData> { new SAStepData { stepType = operate.Op_Rotate, rotate = new SARotate { rotateObj = rabbit.gameObject, targetRotate = new Vector3(0, 90, 45), speed = 3 } } } });
            sequences.Add(new SASequence { seq = new List<SAStepData> { new SAStepData { stepType = operate.Op_Rotate, rotate = new SARotate { rotateObj = rabbit.gameObject, rotateType = SARotate.RotateType.TargetEuler, targetRotate = new Vector3(0, -90, 0), speed = 5 } } } });
            // With no rotate type set, both axes reach (0, 90, 45) together within 1 s. The
            // TargetEuler step to y -90 ends at 270, the same angle wrapped into [0, 360).
            Seq.StartSAAni(3);
            Run("wait 1");
            Assert.Equal("(0.0, 90.0, 45.0)", rabbit.localEulerAngles.ToString());
            Seq.StartSAAni(4);
            Run("wait 3");
            Assert.InRange(rabbit.localEulerAngles.y, 269.9f, 270.1f);
        }

        [Theory]
        [InlineData(0, 3, 2, 1.5f)]
        [InlineData(0.5f, 2, 1, 2)]
        [InlineData(0.5f, -1, 1, 1)]
        public void J21_SpineStepWaitsItsTimeRaisedToItsPlaysOverItsSpeed(float time, int playCount, float speed, float wait)
        {
            Load(Book1);
            bool done = false;
            // A local coroutine waits on PlaySpineAni and then sets done, so the test can see when
            // the step's wait ends.
            IEnumerator Play()
            {
                yield return Seq.PlaySpineAni(null, Skeleton, 0, "", "idle", false, time, playCount, speed);
                done = true;
            }
            Seq.StartCoroutine(Play());
            // done must still be false 0.05 s before wait and true 0.05 s after. All three rows
            // fit a base of 1 s. With time 0, 3 plays at speed 2 take 1 × 3 / 2 = 1.5 s. A time of
            // 0.5 is raised to 1, so 2 plays at speed 1 take 2 s. A play count of -1 counts as one
            // play, 1 s.
            Run("wait " + (wait - 0.05f));
            Assert.False(done);
            Run("wait 0.1");
            Assert.True(done);
        }

        [Fact]
        public void J22_FishStartsOnWaypointZeroTurnsToItsTargetAndStopsOnDemand()
        {
            Load(Book1);
            Transform fish = Find("Page_1_Rabbit/SpineGroup/Fish").transform;
            Vector3 start = Find("SpineGroup/WayPoint0").transform.position;
            // The fish stands on WayPoint0 at load and is still there at 0.5 s while it turns. By
            // 1.5 s it faces 180 and has moved to larger x.
            Assert.Equal(start, fish.position);
            Run("wait 0.5");
            Assert.Equal(start, fish.position);
            Assert.InRange(fish.localEulerAngles.y, 1, 179);
            Run("wait 1");
            Assert.Equal(180, fish.localEulerAngles.y);
            Assert.True(fish.position.x > start.x);
            SAFish saFish = fish.GetComponent<SAFish>();
            // StopFish holds the fish in place, and StartFish sets it moving again.
            saFish.StopFish();
            Vector3 stopped = fish.position;
            Run("wait 1");
            Assert.Equal(stopped, fish.position);
            saFish.StartFish();
            Run("wait 2");
            Assert.NotEqual(stopped, fish.position);
        }

        [Fact]
        public void J22_HoverWalksItsPointsInALoopFacingItsWay()
        {
            Load(Book1);
            Transform hover = Find("SpineGroup/Butterfly").transform;
            // The checks fall at 3.1, 6.8, 9.9, 14.0 and 17.1 s. In that time the butterfly turns
            // to 180, arrives at (-2, 3, 0), turns to 0, arrives at (2, 3, 0) and turns to 180
            // again, so it goes round its points in a loop, facing along each leg.
            Run("wait 3.1");
            Assert.Equal(180, hover.localEulerAngles.y);
            Run("wait 3.7");
            Assert.Equal("(-2.0, 3.0, 0.0)", hover.localPosition.ToString());
            Run("wait 3.1");
            Assert.Equal(0, hover.localEulerAngles.y);
            Run("wait 4.1");
            Assert.Equal("(2.0, 3.0, 0.0)", hover.localPosition.ToString());
            Run("wait 3.1");
            Assert.Equal(180, hover.localEulerAngles.y);
        }
    }
}
