/*
 * Tests for scene helpers, the parent long-press gate and JSON config reading. Each test loads a
 * scene or builds objects through the AppTest player. It then advances simulated time with Run
 * scripts and asserts on objects, components and the captured Output log. Call and Set use
 * reflection to reach private instance members, such as SurfaceMesh's mesh rebuild. ParentButton
 * and Hold together replay an NGUI press-and-release on a collider-bearing object, and BookConfig
 * is the target type for the JSON conversions.
 */
using System.Collections.Generic;
using System.Reflection;
using LitJson;
using Spine.Unity;
using UnityEngine;
using Utility;
using Xunit;

namespace ARBodyTests
{
    /// <summary>
    /// One public field per JSON kind the conversions handle (string, int, bool, double, float,
    /// long), so each typed path gets exercised.
    /// </summary>
    public class BookConfig
    {
        public string title;
        public int pages;
        public bool ar;
        public double ratio;
        public float scale;
        /// <summary>
        /// Kept as long because the test value 12345678901 is above int's maximum of 2147483647.
        /// </summary>
        public long words;
    }

    // J23 scene helpers, J24 parent long press, J25 config JSON.
    public class HelperTests : AppTest
    {
        const string Rabbit = "Page_1_Rabbit/SpineGroup/Rabbit";

        /// <summary>
        /// Invokes a parameterless non-public instance method by name; a misspelt or public-only
        /// name makes GetMethod return null, so the test fails with a NullReferenceException rather
        /// than a clear message.
        /// </summary>
        static void Call(object target, string method)
        {
            target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, null);
        }

        /// <summary>
        /// SetValue does no conversion, so the value's type must match the field exactly, which is
        /// why extent is given 2f and not 2.
        /// </summary>
        static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
        }

        [Fact]
        public void J23_AnimationEventClonesSoundSpeakerForTheClipLength()
        {
            Load("ARBook_1_HandsAndFeet");
            Find(Rabbit + "/Ani").GetComponent<Animator>().Play("ring");
            // After 0.6 s the ring animation's event has produced the door speaker with the Bell
            // clip, still playing.
            Run("wait 0.6");
            GameObject door = Find("StaticGameObject/Door");
            Assert.Equal("Bell", door.GetComponent<AudioSource>().clip.name);
            Assert.True(door.GetComponent<AudioSource>().isPlaying);
            Run("wait 1");
            // Unity's overloaded == reports a destroyed object as null, so this passes once the
            // clone is removed after its clip length.
            Assert.True(door == null);
        }

        [Fact]
        public void J23_EffectDiesAfterItsTime()
        {
            Load("ARBook_1_HandsAndFeet");
            Run("wait 1.5");
            // Still present at 1.5 s but gone by 2.5 s, which brackets the effect's lifetime.
            Assert.NotNull(Find("Effects/Sparkle"));
            Run("wait 1");
            Assert.Null(Find("Effects/Sparkle"));
        }

        [Fact]
        public void J23_BookAnimationSwapsEveryThreeSeconds()
        {
            Load("ARBodyMenu");
            SkeletonAnimation book = Find("Part_1_Game/Book").GetComponent<SkeletonAnimation>();
            // At 2.9 s the first animation is still running; by 3.1 s it has swapped, and at 6.1 s
            // it has swapped back.
            Run("wait 2.9");
            Assert.Equal("open", book.AnimationName);
            Run("wait 0.2");
            Assert.Equal("idle", book.AnimationName);
            Run("wait 3");
            Assert.Equal("open", book.AnimationName);
        }

        [Fact]
        public void J23_KeyNineFadesTheMaterialToTheTargetColour()
        {
            Load("ARBook_1_HandsAndFeet");
            Material material = Find("Page_1_Rabbit/Plane").GetComponent<MeshRenderer>().materials[0];
            Run("key 9\nwait 1");
            // One second into the fade the red channel is strictly between 0 and 1, proving a
            // gradual change rather than a jump.
            Assert.True(material.color.r < 1 && material.color.r > 0);
            Assert.Equal("Spine/SkeletonGraphic (Premultiply Alpha)", material.shader.name);
            // Five seconds after the key the fade has finished and red sits exactly at the target
            // 0.
            Run("wait 4");
            Assert.Equal(0f, material.color.r);
        }

        [Fact]
        public void J23_ClickHintShowsAtOneAndAHalfSecondsAndDiesAtFour()
        {
            Load("ARBook_1_HandsAndFeet");
            ARBodyMain.Instance.ShowClick(true);
            // Hidden at 1 s, shown by 1.6 s, and by 4.1 s the prompt has destroyed itself,
            // clearing its static Instance.
            Run("wait 1");
            Assert.False(Shown("UI Root/ClickObj(Clone)"));
            Run("wait 0.6");
            Assert.True(Shown("UI Root/ClickObj(Clone)"));
            Run("wait 2.5");
            Assert.Null(NovicePrompt.Instance);
        }

        [Fact]
        public void J23_StepPromptMovesScalesAndCallsBack()
        {
            Load("ARBook_1_HandsAndFeet");
            ARBodyMain.Instance.ShowClick(true);
            NovicePrompt prompt = NovicePrompt.Instance;
            // Flags set by the callbacks, so each one's firing can be checked at a separate time.
            bool begun = false, done = false, ended = false;
            prompt.promptArr[0].promptDelegateBegin += () => begun = true;
            prompt.promptArr[0].promptDelegate += () => done = true;
            prompt.promptEndDelegate += () => ended = true;
            Run("wait 0.1");
            prompt.CShowPrompt();
            // Half a second in, only the begin callback has fired, while the tween already targets
            // (0, 100, 0).
            Run("wait 0.5");
            Assert.True(begun);
            Assert.False(done);
            Assert.Equal(new Vector3(0, 100, 0), prompt.GetComponent<TweenPosition>().to);
            // By 1.3 s the step has completed: cursor scaled, both callbacks run, control handed
            // back and the prompt deactivated.
            Run("wait 0.8");
            Assert.Equal(new Vector3(1.5f, 1.5f, 0), prompt.transform.Find("Cursor/Hola").localScale);
            Assert.True(done && ended && prompt.canControl);
            Assert.False(prompt.gameObject.activeSelf);
        }

        [Fact]
        public void J23_SurfaceMeshBendsByItsExtentAlongTheChosenAxis()
        {
            Load("ARBook_1_HandsAndFeet");
            GameObject plane = Find("Page_1_Rabbit/Plane");
            SurfaceMesh surface = plane.GetComponent<SurfaceMesh>();
            Mesh mesh = plane.GetComponent<MeshFilter>().sharedMesh;
            // The mesh is rebuilt after each change; with extent 2 the first vertex bends to z
            // 0.5.
            Set(surface, "extent", 2f);
            Call(surface, "SetMesh");
            Assert.Equal(0.5f, mesh.vertices[0].z, 4);
            // Changing the axis moves the same 0.5 bend from z onto y, leaving z at 0.
            surface.axis轴向 = SurfaceMesh.EnumAxis.网格在X_Z平面曲向Y轴;
            Call(surface, "SetMesh");
            Assert.Equal(0f, mesh.vertices[0].z, 4);
            Assert.Equal(0.5f, mesh.vertices[0].y, 4);
            // Reset returns the axis to its default value as it stands in the enum.
            Call(surface, "Reset");
            Assert.Equal(SurfaceMesh.EnumAxis.网格在X_Y平面曲向Z轴, surface.axis轴向);
        }

        [Fact]
        public void J23_FontIsLoadedFromItsBundleAndAMissingBundleLogsAnError()
        {
            Load("ARBodyMenu");
            Run("wait 0.1");
            Assert.Equal("ARBodyFont", Find("UI Root/ARBodyFont").GetComponent<UIFont>().dynamicFont.name);
            // A second font object points at a bundle that does not exist, so its load fails on
            // the next frame.
            Player.Build(() => new GameObject("Missing").AddComponent<ARBodyFont>().fontPath = "Fonts/Missing.assetbundle");
            // Logging is switched on before the wait, so the failure message lands in Output.
            Debuger.EnableLog = true;
            Run("wait 0.1");
            Assert.Contains("Error: Font loaded failure ! Path:file://", Output);
        }

        [Fact]
        public void J23_PoolsKeepTheFirstAssetOfEachNameAndListsHideAll()
        {
            // Both clips share a name; the first must stay in the dictionary, checked by reference
            // with Assert.Same.
            AudioClip first = AudioClip.Create("Same", 100, 1, 100, false);
            Player.Build(() =>
            {
                GameObject go = new GameObject("Pools");
                // The UI manager is added on the same object so CommonUIManager.Instance exists
                // for the hide check below.
                go.AddComponent<CommonUIManager>();
                PublicResPool pool = go.AddComponent<PublicResPool>();
                pool.totalSounds = new[] { first, AudioClip.Create("Same", 200, 1, 100, false) };
                pool.totalTextures = new Texture2D[0];
            });
            Assert.Same(first, PublicResPool.totalSoundsDic["Same"]);
            List<GameObject> list = new List<GameObject> { new GameObject("A"), new GameObject("B") };
            CommonUIManager.Instance.HideChildGameObj(list);
            // HideChildGameObj deactivates every object in the list, not just the first.
            Assert.False(list[0].activeSelf || list[1].activeSelf);
        }

        /// <summary>
        /// The collider is added before AddButtonLis because registering a button without one only
        /// logs an error.
        /// </summary>
        static GameObject ParentButton()
        {
            GameObject button = new GameObject("ParentBtn");
            button.AddComponent<BoxCollider>();
            ParentCheck.AddButtonLis(button);
            return button;
        }

        // NGUI's press held for that long, then its release: the mouse-up, OnPress(false), OnClick.
        void Hold(GameObject button, float seconds)
        {
            UICamera.Notify(button, "OnPress", true);
            Run("wait " + seconds);
            // The mouse-up goes first, matching the release order NGUI produces.
            Player.Mouse(0, false, Vector3.zero);
            UICamera.Notify(button, "OnPress", false);
            UICamera.Notify(button, "OnClick", null);
            // One more frame lets the button handler react to the release.
            Player.Step();
        }

        [Fact]
        public void J24_HoldingThreeSecondsUnlocksOnce()
        {
            GameObject button = ParentButton();
            Hold(button, 3.1f);
            // A 3.1 s hold passes the three-second threshold and logs the unlock text.
            Assert.Contains("验证成功", Output);
            Hold(button, 3.1f);
            // Split gives occurrences plus one pieces, so 2 means the text appeared exactly once:
            // the second hold does not unlock again.
            Assert.Equal(2, Output.Split("验证成功").Length);
        }

        [Fact]
        public void J24_EarlyReleaseAndMissingColliderAreRefused()
        {
            // 2.9 s falls just short of three seconds, so only the hold-longer message is logged.
            Hold(ParentButton(), 2.9f);
            Assert.Contains("请长按解锁", Output);
            Assert.DoesNotContain("验证成功", Output);
            // An object with no collider is refused at registration and an error is logged.
            ParentCheck.AddButtonLis(new GameObject("NoCollider"));
            Assert.Contains("Error:     请检测按钮是否拥有触发器", Output);
        }

        [Fact]
        public void J25_ConfigEntriesBecomeObjectsByKey()
        {
            // Only the asset named after the target type is read, so key b from OtherConfig is
            // absent, and the entry with an empty key is dropped too.
            List<TextAsset> assets = new List<TextAsset>
            {
                new TextAsset("{\"a\":{\"title\":\"Hands\",\"pages\":4,\"ar\":true,\"ratio\":0.5},\"\":{\"title\":\"blank\"}}") { name = "BookConfig" },
                new TextAsset("{\"b\":{\"title\":\"Other\"}}") { name = "OtherConfig" }
            };
            Dictionary<string, BookConfig> config = JsonUtil.GetConfig<BookConfig>(assets);
            Assert.Equal(new[] { "a" }, config.Keys);
            Assert.Equal("Hands", config["a"].title);
            Assert.Equal(4, config["a"].pages);
            Assert.True(config["a"].ar);
        }

        [Fact]
        public void J25_ToObjectFillsFieldsByType()
        {
            // The JSON object is mapped field by field according to each field's declared type.
            BookConfig book = JsonUtil.ToObject<BookConfig>(JsonMapper.ToObject("{\"title\":\"Mouth\",\"pages\":3,\"ar\":false,\"ratio\":1.25,\"scale\":2.5,\"words\":12345678901}"));
            Assert.Equal("Mouth", book.title);
            Assert.Equal(3, book.pages);
            Assert.Equal(1.25, book.ratio);
            Assert.Equal(2.5f, book.scale);
            Assert.Equal(12345678901L, book.words);
        }

        [Fact]
        public void J25_ConversionsReturnTheValueOrThrowForTheWrongKind()
        {
            // Each converter accepts only its own JSON kind: an integer does not pass as a double,
            // float, bool or string, and a string does not pass as a number or array.
            JsonData data = JsonMapper.ToObject("{\"i\":3,\"d\":1.5,\"b\":true,\"s\":\"x\",\"a\":[1,2],\"l\":12345678901}");
            Assert.Equal(3, data["i"].ToInt());
            Assert.Equal(12345678901L, data["l"].ToLong());
            Assert.Equal(1.5, data["d"].ToDouble());
            // The double 1.5 is narrowed to float by ToFloat.
            Assert.Equal(1.5f, data["d"].ToFloat());
            Assert.True(data["b"].ToBool());
            Assert.Equal("x", data["s"].ToStr());
            Assert.Equal(2, data["a"].ToArray().Count);
            Assert.Throws<JsonException>(() => data["s"].ToInt());
            Assert.Throws<JsonException>(() => data["s"].ToLong());
            Assert.Throws<JsonException>(() => data["i"].ToDouble());
            Assert.Throws<JsonException>(() => data["i"].ToFloat());
            Assert.Throws<JsonException>(() => data["i"].ToBool());
            Assert.Throws<JsonException>(() => data["i"].ToStr());
            Assert.Throws<JsonException>(() => data["s"].ToArray());
        }
    }
}
