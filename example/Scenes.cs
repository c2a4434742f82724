/*
 * Builds each scene of the app in code. Register maps scene names to builder methods and a prefab
 * name to ClickObj. The builders create GameObjects by slash path, attach the app's components and
 * fill their fields. Nearly every object goes through Obj, which reuses the object at a path or
 * creates the missing ones. This lets Speakers, UIRoot, Sharing and the builders add to the same
 * "Managers" or "UI Root" objects within one scene. All server addresses are built from ServerUrl
 * when a scene is built, so a new value takes effect from the next scene built.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using cn.sharesdk.unity3d;
using MMT;
using Spine;
using Spine.Unity;
using UnityEngine;
using Vuforia;

namespace ARBodyHost
{
    // The app's scenes as the editor would have saved them: only the objects, paths, components
    // and inspector settings that the app's scripts look up.
    public static class Scenes
    {
        // Every web address of the app points here; tests point it at their own server.
        public static string ServerUrl = "http://127.0.0.1:8086/";

        public static void Register()
        {
            // Application.dataPath is set before any scene is registered or loaded, so builders
            // and the scripts they add read the chosen folder.
            Application.dataPath = SourceFolder();
            // These names are the ones scene loads must use; Host.Start loads "Start".
            Player.RegisterScene("Start", Splash);
            Player.RegisterScene("ARBodyMenu", Menu);
            Player.RegisterScene("Loading", Loading);
            Player.RegisterScene("ARBodyAlbum", Album);
            // The two book scenes share Book and differ only in page names. The mouth book passes
            // null for the tracked page, so only its smoothed page is built.
            Player.RegisterScene("ARBook_1_HandsAndFeet", () => Book("ARBook_1_HandsAndFeet", "Page_1_Rabbit", "Smooth_4_Gecko", "Page_4_Gecko"));
            Player.RegisterScene("ARBook_3_Mouth", () => Book("ARBook_3_Mouth", null, "Smooth_1_WoodPecker", "Page_1_WoodPecker"));
            Player.RegisterPrefab("ClickObj", ClickObj);
        }

        static string SourceFolder()
        {
            // The first assembly metadata entry with the key "DataPath" wins.
            foreach (AssemblyMetadataAttribute data in typeof(Scenes).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>())
            {
                if (data.Key == "DataPath")
                {
                    return data.Value;
                }
            }
            // Without that entry, "src" is resolved against the current working directory.
            return Path.GetFullPath("src");
        }

        static void Splash()
        {
            // The music source and StartLoading share the one "Splash" object.
            AudioSource voice = Add<AudioSource>("Splash");
            voice.clip = Resources.Load<AudioClip>("Music/Splash");
            Add<StartLoading>("Splash");

            // The ShareSDK, info and TalkingData components all sit on one "ARBodyInfoManager"
            // root.
            GameObject kept = Obj("ARBodyInfoManager");
            kept.AddComponent<ShareSDK>();
            ARBodyInfoManager manager = kept.AddComponent<ARBodyInfoManager>();
            // The version check address is ServerUrl followed by "version".
            manager.versionUrl = ServerUrl + "version";
            manager.info = new ARBodyInfo
            {
                shareurl = "http://share.arbody.example/app",
                versionType = ARBodyInfoManager.BookType.Release,
                versionNumberANDROID = "1.0.0",
                versionNumberiOS = "1.0.0",
                shareIconName = "ARBodyIcon"
            };
            TalkingDataManager talkingData = kept.AddComponent<TalkingDataManager>();
            talkingData.versionType = TalkingDataManager.VersionType.Official;
            // This creates "UI Root/StudioBtn" in the splash scene so the TalkingData manager has
            // its button.
            talkingData.toWebBtn = Obj("UI Root/StudioBtn");
        }

        static void Menu()
        {
            // Speakers runs first; the later Add calls on "Managers" put more components on the
            // same object, because Obj reuses it.
            Speakers();
            GameObject mainCamera = Add<Camera>("Main Camera").gameObject;
            // The tag lets Camera.main return this camera, which Host's tap command needs.
            mainCamera.tag = "MainCamera";
            PublicResPool pool = Add<PublicResPool>("Managers");
            pool.totalSounds = new[] { Sound("Sounds/ARBody_HandsAndFeet2"), Sound("Sounds/ARBody_Mouth2") };
            pool.totalTextures = new[] { Resources.Load<Texture2D>("UI/Button_start"), Resources.Load<Texture2D>("UI/Button_stop") };
            RegisterSYVEREL register = Add<RegisterSYVEREL>("Managers");
            // The three registration endpoints all share ServerUrl and the same product path
            // prefix.
            register.AuthPath = ServerUrl + "api/products/10/auth/";
            register.PhoneCodePath = ServerUrl + "api/products/10/gift_send/";
            register.RegisterPath = ServerUrl + "api/products/10/gift/";
            UIRoot();
            Sharing(false);

            ARBodyMenuUI menu = Add<ARBodyMenuUI>("UI Root");
            menu.UIRoot = Obj("UI Root").transform;
            menu.mainCma = mainCamera;
            const string sea = "UI Root/Sea/";
            const string game = sea + "Part_1_Game/Btn/";
            // btnsList keeps growing through this method, and its order is the order of these
            // calls. AnimBtn gives each button an Animator with one short clip.
            menu.btnsList = new List<GameObject> { AnimBtn(game + "StartBtn"), AnimBtn(game + "MoreBtn"), AnimBtn(game + "HelpBtn"), Obj(game + "WeChatBtn"), Obj(game + "MomentsBtn") };
            // The mask is created inactive.
            Obj(game + "StartBtnMask", false);
            // The first animation name, "open", becomes the skeleton's starting animation.
            SkeletonAnimation book = Skeleton(sea + "Part_1_Game/Book", "open", "idle");
            BookStartAnim bookAnim = book.gameObject.AddComponent<BookStartAnim>();
            bookAnim.animName = "open";
            bookAnim.animIdleName = "idle";

            const string help = sea + "Part_2_Help/";
            menu.btnsList.Add(AnimBtn(help + "Btn/HelpReturnBtn"));
            // "Btn" was created active as the parent of the return button. Obj's active flag only
            // affects a newly made last object, so an existing one has to be hidden with
            // SetActive.
            Obj(help + "Btn").SetActive(false);
            const string table = help + "Windows/Content/Table/";
            // The movie texture and its audio source share the BBPlane object; the audio waits to
            // be played.
            Add<MobileMovieTexture>(table + "BBPlane").Path = "ARBodyHelp.ogv";
            AudioSource movieAudio = Add<AudioSource>(table + "BBPlane");
            movieAudio.clip = Sound("Music/Help");
            movieAudio.playOnAwake = false;
            Obj(table + "ShowVideoPage");
            menu.btnsList.Add(Obj(table + "VideoCtrlBtn"));
            Add<UITexture>(table + "VideoCtrlBtn");

            const string more = sea + "Part_4_More/";
            menu.btnsList.Add(AnimBtn(more + "Btn/MoreReturnBtn"));
            Obj(more + "Btn").SetActive(false);
            menu.tableList = new List<GameObject>();
            menu.pageList = new List<GameObject>();
            foreach (string tab in new[] { "1_ChildrensBooks", "2_EarlyEducation", "3_TreasureBox", "4_ARMagicCard" })
            {
                GameObject tableBtn = Obj(more + "Table_" + tab);
                // Every tab button starts at y = moreTableBtnDown, read from the menu component's
                // current field value.
                tableBtn.transform.localPosition = new Vector3(0, menu.moreTableBtnDown, 0);
                menu.tableList.Add(tableBtn);
                // Entry i of tableList and entry i of pageList belong to the same tab; the pages
                // start inactive.
                menu.pageList.Add(Obj(more + "Page_" + tab, false));
                // The page already exists, so its FindOutMoreBtn is created active under an
                // inactive page.
                menu.btnsList.Add(Obj(more + "Page_" + tab + "/FindOutMoreBtn"));
            }
            menu.btnsList.Add(Obj(more + "Page_2_EarlyEducation/Registered_button"));

            Obj(sea + "VerificationPage1", false);
            Obj(sea + "VerificationPage2", false);
            Add<UILabel>(sea + "VerificationPage2/Label1");
            Obj(sea + "RegisteredPage1", false);
            Add<UILabel>(sea + "RegisteredPage1/ErrorLabel");
            Add<UILabel>(sea + "RegisteredPage1/EnterBox1/Label");
            Add<UILabel>(sea + "RegisteredPage1/EnterBox2/Label");
            // The countdown label is created and then hidden.
            Add<UILabel>(sea + "RegisteredPage1/ReciprocalLable").gameObject.SetActive(false);
            Obj(sea + "RegisteredPage2", false);
            Obj("UI Root/Part_4_ChooesBook", false);
            Obj("UI Root/Part_5_Update", false);
            Obj("UI Root/Part_6_JumpBook", false);
            Add<UITexture>("UI Root/Part_6_JumpBook/Book");
            // These nine verification and registration buttons are appended in the order listed.
            foreach (string name in new[] { "VerificationPage1/Button_no", "VerificationPage1/ExperienceBtn", "VerificationPage1/CodesBtn_Verificaty",
                "VerificationPage2/Button_no", "RegisteredPage1/CodesBtn", "RegisteredPage1/Button_yes", "RegisteredPage1/Button_no",
                "RegisteredPage2/DownloadBtn", "RegisteredPage2/Button_no" })
            {
                menu.btnsList.Add(Obj(sea + name));
            }
            menu.btnsList.Add(Obj("UI Root/Part_4_ChooesBook/ReturnBtn"));
            menu.btnsList.Add(Obj("UI Root/Part_5_Update/UpdateBtn"));
            menu.btnsList.Add(Obj("UI Root/Part_5_Update/CancelBtn"));
            // The bookList entries are named after the two registered book scenes.
            menu.bookList = new List<GameObject> { Obj("UI Root/Part_4_ChooesBook/ARBook_1_HandsAndFeet"), Obj("UI Root/Part_4_ChooesBook/ARBook_3_Mouth") };
            menu.partList = new List<GameObject>();
            // All six parts already exist, so Obj returns them. The first three lie under "UI
            // Root/Sea" and the rest directly under "UI Root".
            foreach (string part in new[] { sea + "Part_1_Game", sea + "Part_2_Help", sea + "Part_4_More", "UI Root/Part_4_ChooesBook", "UI Root/Part_5_Update", "UI Root/Part_6_JumpBook" })
            {
                menu.partList.Add(Obj(part));
            }

            Add<UIFont>("UI Root/ARBodyFont");
            // The font object carries a UIFont first and then ARBodyFont, which has the bundle
            // path.
            Add<ARBodyFont>("UI Root/ARBodyFont").fontPath = "Fonts/ARBodyFont.assetbundle";
        }

        static void Loading()
        {
            for (int i = 1; i <= 3; i++)
            {
                // Label1 to Label3 are created and then hidden.
                Add<UILabel>("Loading/Label/Point/Label" + i).gameObject.SetActive(false);
            }
            Transform fish = Obj("Loading/Fish").transform;
            // The fish starts at x = -520, which equals startPosX below, and ARLoadingUI gets 520
            // as its target x.
            fish.localPosition = new Vector3(-520, 0, 0);
            Add<Animator>("Loading/Fish/Loading1").clips.Add(Clip("swim", 0.5f));
            ARLoadingUI loading = Add<ARLoadingUI>("Loading");
            loading.fish = fish;
            loading.startPosX = -520;
            loading.targetPosX = 520;
        }

        static void Album()
        {
            Speakers();
            UIRoot();
            // Sharing(true) returns the album component with three pages and four buttons already
            // set.
            ARAlbumUI album = Sharing(true);
            const string p = "UI Root/PhotoSharingSystem/";
            // Inserting at 0 gives the order AlbumPage, Title, SharePage, ShareFailurePage.
            album.pageList.Insert(0, Obj(p + "AlbumPage"));
            UIGrid grid = Add<UIGrid>(p + "AlbumPage/Grid");
            // The grid holds five cells per line, each 240 by 180.
            grid.maxPerLine = 5;
            grid.cellWidth = 240;
            grid.cellHeight = 180;
            album.gird = grid.gameObject;
            // The picture view starts inactive and gets a UITexture and ARPic.
            album.pic = Obj(p + "AlbumPage/Pic", false);
            album.pic.AddComponent<UITexture>();
            album.pic.AddComponent<ARPic>();
            album.help = Obj(p + "HelpPage");
            Add<UITexture>(p + "HelpPage/DownCardBtn");
            // The four sharing buttons are kept first and five album buttons follow, for nine
            // entries.
            List<GameObject> btns = new List<GameObject>(album.btns);
            btns.AddRange(new[] { Obj(p + "AlbumPage/ReturnBtn"), Obj(p + "AlbumPage/HelpBtn"), Obj(p + "AlbumPage/ToAuthBtn"), Obj(p + "HelpPage/DownCardBtn"), Obj(p + "HelpPage/CloseHelpBtn") });
            album.btns = btns.ToArray();
        }

        static void Book(string bookIndex, string targetPage, string smoothPage, string smoothTarget)
        {
            Speakers();
            // The AR camera is the one tagged MainCamera, placed 10 units back; the second camera,
            // "Main Camera", is left untagged.
            Camera arCamera = Add<Camera>("ARCamera");
            arCamera.gameObject.tag = "MainCamera";
            arCamera.transform.position = new Vector3(0, 0, -10);
            Add<Camera>("Main Camera");
            Obj("Effects/WhiteGlitter", false);
            // The Sparkle effect gets a DestroyEffect time of 2.
            Add<DestroyEffect>("Effects/Sparkle").time = 2;
            PublicResPool pool = Add<PublicResPool>("Managers");
            pool.totalSounds = new[] { Sound("Sounds/RabbitSay") };
            // An empty array is assigned, so the texture list is never null.
            pool.totalTextures = new Texture2D[0];

            // Both book roots are created inactive whichever book is built. All three image
            // targets below are created in either scene, active under their inactive book.
            Obj("ActiveGameObject/ARBook_1_HandsAndFeet", false);
            Obj("ActiveGameObject/ARBook_3_Mouth", false);
            foreach (string target in new[] { "ARBook_1_HandsAndFeet/Page_1_Rabbit", "ARBook_1_HandsAndFeet/Page_4_Gecko", "ARBook_3_Mouth/Page_1_WoodPecker" })
            {
                // Each target gets a TrackableBehaviour, which Host's found and lost commands look
                // up, plus the default event handler.
                Add<TrackableBehaviour>("ActiveGameObject/" + target);
                Add<DefaultTrackableEventHandler>("ActiveGameObject/" + target);
            }

            UIRoot();
            // UIRoot has already built its children; the panel and the page UI script then share
            // the "UI Root" object.
            Add<UIPanel>("UI Root");
            ARPageSceneUI ui = Add<ARPageSceneUI>("UI Root");
            Add<TweenAlpha>("UI Root/MainPanel/BlackBG");
            // The function buttons are ordered camera, album, return.
            ui.functionBtns = new[] { Obj("UI Root/MainPanel/CameraBtn"), Obj("UI Root/MainPanel/AlbumBtn"), Obj("UI Root/MainPanel/ReturnBtn") };
            Add<UITexture>("UI Root/Switching/Cover");
            Obj("UI Root/ToAuthPage", false);
            Sharing(false);

            // SASeq, marked as AR, and ARBodyMain share "ScriptsManager".
            Add<SASeq>("ScriptsManager").isAR = true;
            ARBodyMain main = Add<ARBodyMain>("ScriptsManager");
            main.bookIndex = bookIndex;
            main.currentScenesPageList = new List<Transform>();
            main.otherScenesPageList = new List<Transform>();
            // For the mouth book targetPage is null, so the list holds only the smoothed page.
            if (targetPage != null)
            {
                main.currentScenesPageList.Add(Page("ActiveGameObject/" + bookIndex + "/" + targetPage).transform);
            }
            // The smoothed page has no "ActiveGameObject/" prefix, so it is a root of its own. For
            // the hands book, Smooth_4_Gecko follows
            // ActiveGameObject/ARBook_1_HandsAndFeet/Page_4_Gecko.
            GameObject smooth = Page(smoothPage);
            smooth.AddComponent<ARPosSmoothing>().Obj = Obj("ActiveGameObject/" + bookIndex + "/" + smoothTarget).transform;
            main.currentScenesPageList.Add(smooth.transform);
        }

        // A page's content: its script, its character, a fish, a hovering butterfly and the
        // tappable plane.
        static GameObject Page(string path)
        {
            GameObject page = Obj(path);
            // The character name is the third underscore-separated part, so "Page_1_Rabbit" gives
            // "Rabbit". A page name with fewer than two underscores throws
            // IndexOutOfRangeException.
            string name = page.name.Split('_')[2];
            string group = path + "/SpineGroup/";
            GameObject character = Obj(group + name);
            // The skeleton sits at SpineGroup/<name>/Ani/<name>_S and starts on "idle".
            SkeletonAnimation skeleton = Skeleton(group + name + "/Ani/" + name + "_S", "idle", "jump", "walk", "wave");
            // Skeleton added the MeshRenderer, so it is present for the Spine material.
            skeleton.gameObject.GetComponent<MeshRenderer>().sharedMaterials = new[] { new Material(Shader.Find("Spine/Skeleton")) };
            Animator animator = Add<Animator>(group + name + "/Ani");
            animator.clips.Add(Clip("stand", 1));
            // The "ring" clip calls PlayAniStratEffectSound with "Bell_Door" at 0.5 s.
            animator.clips.Add(Clip("ring", 1, new AnimationEvent { time = 0.5f, functionName = "PlayAniStratEffectSound", stringParameter = "Bell_Door" }));
            Add<AnimatorFrameCtrl>(group + name + "/Ani");

            SAFish fish = Add<SAFish>(group + "Fish");
            fish.wayPonits = new Transform[3];
            for (int i = 0; i < 3; i++)
            {
                fish.wayPonits[i] = Obj(group + "WayPoint" + i).transform;
                // The x position is i * 4 - 4 and the y is i % 2, so the waypoints are (-4,0,2),
                // (0,1,2) and (4,0,2).
                fish.wayPonits[i].localPosition = new Vector3(i * 4 - 4, i % 2, 2);
            }
            SAPath hover = Add<SAPath>(group + "Butterfly");
            hover.paths = new[] { Obj(group + "Path0").transform, Obj(group + "Path1").transform };
            // The butterfly's two path points lie 4 units apart at height 3.
            hover.paths[0].localPosition = new Vector3(-2, 3, 0);
            hover.paths[1].localPosition = new Vector3(2, 3, 0);

            // Hidden until the tracker finds the page.
            GameObject plane = Obj(path + "/Plane");
            BoxCollider collider = plane.AddComponent<BoxCollider>();
            // The 10 by 10 collider covers the quad, whose corners run from -5 to 5.
            collider.size = new Vector3(10, 10, 1);
            collider.enabled = false;
            plane.AddComponent<MeshRenderer>().sharedMaterials = new[] { new Material(Shader.Find("Unlit/Texture")) };
            Mesh mesh = new Mesh();
            mesh.SetVertices(new List<Vector3> { new Vector3(-5, -5, 0), new Vector3(5, -5, 0), new Vector3(-5, 5, 0), new Vector3(5, 5, 0) });
            plane.AddComponent<MeshFilter>().sharedMesh = mesh;
            plane.AddComponent<SurfaceMesh>();
            plane.AddComponent<TestShader>();

            SAConfig config = Add<SAConfig>(path + "/SpineScript");
            // For the rabbit page, the config name is "SAConfig-Rabbit".
            config.configName = "SAConfig-" + name;
            config.spineScript = config.transform;
            config.spineGroup = Obj(path + "/SpineGroup").transform;
            config.bgMusic = Sound("Music/Page");
            config.eventSK = new List<Transform> { character.transform };
            config.idleAniName = "idle";
            // Each step fills only the data field that matches its stepType; the Play sequence
            // ends with an Op_None step.
            config.sAConfig = new List<SASequence>
            {
                Sequence("Entrance",
                    new SAStepData { stepType = operate.Op_Appear, startNextStep = true, appear = new SAAppear { appearObj = character, appearScale = Vector3.one } },
                    new SAStepData { stepType = operate.Op_PlaySpineAni, playSpineAni = new SAPlaySpineAni { spineObj = character, skin = "default", layer = 2, aniName = "jump" } },
                    new SAStepData { stepType = operate.Op_Move, move = new SAMove { moveObj = character, spineAniName = "walk", targetPos = new Vector3(2, 0, 0), speed = 4 } }),
                Sequence("Performance",
                    new SAStepData { stepType = operate.Op_PlaySound, startNextStep = true, playSound = new SAPlaySound { sound = Sound("Sounds/RabbitSay") } },
                    new SAStepData { stepType = operate.Op_PlaySpineAni, playSpineAni = new SAPlaySpineAni { spineObj = character, skin = string.Empty, aniName = "wave", playCount = 2, speed = 2 } },
                    new SAStepData { stepType = operate.Op_Rotate, startNextStep = true, rotate = new SARotate { rotateObj = character, targetRotate = new Vector3(0, 180, 0), speed = 30 } },
                    new SAStepData { stepType = operate.Op_Rotate, rotate = new SARotate { rotateObj = character, rotateType = SARotate.RotateType.SetEuler } }),
                Sequence("Play",
                    new SAStepData { stepType = operate.Op_DelayTime, startNextStep = true, delayTime = new SADelayTime { time = 0.5f } },
                    new SAStepData { stepType = operate.Op_PlayEffectSound, startNextStep = true, playEffectSound = new SAPlayEffectSound { effectSound = Resources.Load<AudioClip>("AREffectSounds/Splash"), loopCount = 2 } },
                    new SAStepData { stepType = operate.Op_PlayUnityAni, startNextStep = true, playUnityAni = new SAPlayUnityAni { aniObj = character, aniName = "ring" } },
                    new SAStepData { stepType = operate.Op_ChangeShader, startNextStep = true, changeShader = new SAChangeShader { shaderObj = new List<GameObject> { character }, toColor = Color.black } },
                    new SAStepData { stepType = operate.Op_FreeObjState, startNextStep = true, freeObjState = new SAFreeObjState { freeObj = new List<GameObject> { fish.gameObject }, isFree = false } },
                    new SAStepData { stepType = operate.Op_Rotate, startNextStep = true, rotate = new SARotate { rotateObj = character, rotateType = SARotate.RotateType.TargetEuler, targetRotate = new Vector3(0, 90, 0), speed = 5 } },
                    new SAStepData { stepType = operate.Op_Disappear, startNextStep = true, disapper = new SADisappear { disappearObj = hover.gameObject } },
                    new SAStepData { stepType = operate.Op_None })
            };
            return page;
        }

        static SASequence Sequence(string remark, params SAStepData[] steps)
        {
            // The steps are copied into a new list owned by the sequence.
            return new SASequence { remark = remark, seq = new List<SAStepData>(steps) };
        }

        // The step prompt's hand (cursorPrompt) with its Hola child, as the prefab serialises them.
        static GameObject ClickObj()
        {
            // The prefab's hierarchy is ClickObj/Cursor/Hola.
            GameObject click = new GameObject("ClickObj");
            NovicePrompt prompt = click.AddComponent<NovicePrompt>();
            GameObject cursor = new GameObject("Cursor");
            cursor.transform.parent = click.transform;
            GameObject hola = new GameObject("Hola");
            hola.transform.parent = cursor.transform;
            // Both fields are private instance fields, so they are set by reflection. If either
            // name stops matching, GetField returns null and SetValue throws
            // NullReferenceException.
            typeof(NovicePrompt).GetField("cursorPrompt", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(prompt, cursor);
            typeof(NovicePrompt).GetField("cursorHola", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(prompt, hola);
            // The prompt has one step: move to (0,100,0) over 0.5 s, with a 0.2 s wait.
            prompt.promptArr = new[] { new PromptData { toPosition = new Vector3(0, 100, 0), time = 0.5f, waitTime = 0.2f } };
            return click;
        }

        static void Speakers()
        {
            // SoundManager and CommonUIManager share "Managers", and the two speakers sit under
            // "StaticGameObject".
            SoundManager sound = Add<SoundManager>("Managers");
            sound.bGMusicSpeaker = Add<AudioSource>("StaticGameObject/BGMusicSpeaker");
            sound.soundSpeaker = Add<AudioSource>("StaticGameObject/SoundSpeaker");
            // Only the effects speaker is kept from playing on awake.
            sound.soundSpeaker.playOnAwake = false;
            Add<CommonUIManager>("Managers");
        }

        static void UIRoot()
        {
            // The UI camera object carries both Camera and UICamera.
            Add<Camera>("UI Root/Camera");
            Add<UICamera>("UI Root/Camera");
            Add<VerifyManager>("UI Root/VerifyManager");
            // VerifyManager's "Main" starts inactive, and its two buttons are created active
            // beneath it.
            Obj("UI Root/VerifyManager/Main", false);
            Obj("UI Root/VerifyManager/Main/FingerBtn");
            Obj("UI Root/VerifyManager/Main/CloseBtn");
        }

        // The share and share-failure pages (ARAlbumUI); the album scene adds its own pages.
        static ARAlbumUI Sharing(bool isAlbum)
        {
            const string p = "UI Root/PhotoSharingSystem/";
            ARAlbumUI album = Add<ARAlbumUI>("UI Root/PhotoSharingSystem");
            album.isAlbum = isAlbum;
            // The pages are ordered Title, SharePage, ShareFailurePage, all inactive; the album
            // scene prepends its own page.
            album.pageList = new List<GameObject> { Obj(p + "Title", false), Obj(p + "SharePage", false), Obj(p + "ShareFailurePage", false) };
            Add<UITexture>(p + "SharePage/Picture");
            // The order is close, WeChat, Moments, then the failure page's yes button.
            album.btns = new[] { Obj(p + "SharePage/CloseBtn"), Obj(p + "SharePage/WeChatBtn"), Obj(p + "SharePage/MomentsBtn"), Obj(p + "ShareFailurePage/YesBtn") };
            return album;
        }

        static SkeletonAnimation Skeleton(string path, params string[] animations)
        {
            SkeletonData data = new SkeletonData();
            foreach (string name in animations)
            {
                // "walk" lasts 0.5 s and every other animation 1 s.
                Spine.Animation animation = new Spine.Animation(name, name == "walk" ? 0.5f : 1f);
                if (name == "jump")
                {
                    // Only "jump" carries an event, "ES_Jump" at 0.5 s.
                    animation.events.Add(new Spine.Event(0.5f, new EventData("ES_Jump")));
                }
                data.animations.Add(animation);
            }
            // The renderer is added before SkeletonAnimation, and Page later fetches it from this
            // object to set the material.
            Obj(path).AddComponent<MeshRenderer>();
            SkeletonAnimation skeleton = Add<SkeletonAnimation>(path);
            skeleton.Initialize(data);
            // At least one animation name is needed; with none, animations[0] throws
            // IndexOutOfRangeException.
            skeleton.AnimationName = animations[0];
            return skeleton;
        }

        static AnimationClip Clip(string name, float length, params AnimationEvent[] events)
        {
            return new AnimationClip { name = name, length = length, events = events };
        }

        static AudioClip Sound(string path)
        {
            return Resources.Load<AudioClip>(path);
        }

        static GameObject AnimBtn(string path)
        {
            GameObject button = Obj(path);
            // Every animated button gets the same 0.3 s clip.
            button.AddComponent<Animator>().clips.Add(Clip("ARBodyBtn_1", 0.3f));
            return button;
        }

        static T Add<T>(string path) where T : Component
        {
            // A new component is added on every call, so adding the same type twice at one path
            // leaves two components.
            return Obj(path).AddComponent<T>();
        }

        // Finds or makes the objects along path, from a root; a new last one is made inactive when
        // active is false.
        static GameObject Obj(string path, bool active = true)
        {
            // For Obj("UI Root/Sea/Page", false) with only "UI Root" existing, "UI Root" is
            // reused, "Sea" is created active and "Page" is created inactive. An existing last
            // object keeps its state.
            string[] names = path.Split('/');
            Transform current = null;
            for (int i = 0; i < names.Length; i++)
            {
                // The first name is matched only among Player.Roots; later names use
                // Transform.Find, which also returns inactive children, so hidden objects are
                // reused.
                Transform next = current == null ? Root(names[i]) : current.Find(names[i]);
                if (next == null)
                {
                    next = new GameObject(names[i]).transform;
                    next.parent = current;
                    // Only the last new object takes the active flag; intermediate ones are always
                    // created active.
                    next.gameObject.SetActive(active || i < names.Length - 1);
                }
                current = next;
            }
            return current.gameObject;
        }

        static Transform Root(string name)
        {
            // Only the first root with a matching name is returned.
            foreach (GameObject root in Player.Roots)
            {
                if (root.name == name)
                {
                    return root.transform;
                }
            }
            return null;
        }
    }
}
