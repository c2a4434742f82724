/*
 * Drives the menu scene through scripted input (press, hold, wait, type, scan) and checks the
 * splash screen, licence pages, quick play, book choice, help video, more pages, sharing, version
 * check, gift registration and return. Start loads the menu and can mark the app licensed
 * afterwards; OpenMore and OpenGift build on it. Serve and Refuse run local HTTP listeners, one
 * answering the version request and one refusing gift requests, and tests dispose them with using
 * once the request has run. Assertions read page visibility through Shown, label text, the Sea's z
 * rotation that turns the menu between faces, and Output lines logged by platform calls.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using ARBodyHost;
using StubServer;
using UnityEngine;
using Xunit;

namespace ARBodyTests
{
    // J1 splash, J3..J12 the menu: start, licence, quick play, books, help, more, share, version,
    // gift registration, return.
    public class MenuTests : AppTest
    {
        /// <summary>
        /// Version JSON left open after the and_version opening quote, so each test appends the
        /// version and the closing quote and brace; Share + "1.0.1\"}" advertises 1.0.1.
        /// </summary>
        const string Share = "{\"share_url\":\"http://s.example/app\",\"and_url\":\"http://d.example/app.apk\",\"and_version\":\"";

        static ARBodyMenuUI Ui => ARBodyMenuUI.Instance;

        /// <summary>
        /// Z rotation in degrees of the rotating menu: 0 on the main face, 90 for help and 270 for
        /// the more pages, as the tests assert.
        /// </summary>
        static float SeaZ => Find("Sea").transform.localEulerAngles.z;

        static string Text(string path) => Find(path).GetComponent<UILabel>().text;

        /// <summary>
        /// Name of the cover texture shown on the jump-book page, such as Book1 or Book3.
        /// </summary>
        static string Cover => Find("Part_6_JumpBook/Book").GetComponent<UITexture>().mainTexture.name;

        // The menu behind the licence check: the device check has been refused.
        void Start(bool licensed = false)
        {
            Load("ARBodyMenu");
            Run("wait 0.1");
            if (licensed)
            {
                // Set after the scene has loaded and its own check has run, so it only changes how
                // later clicks behave.
                RegisterSYVEREL.isAuth = true;
            }
        }

        void OpenMore()
        {
            Start();
            // The finger check must be held for three seconds, and the half-second wait lets the
            // Sea finish turning.
            Run("press MoreBtn\nhold FingerBtn 3\nwait 0.5");
        }

        void OpenGift()
        {
            Start();
            // The gift page is opened by calling ClickBtn because the button stays inactive on an
            // unlicensed start, as J4 asserts.
            Ui.ClickBtn(Find("Registered_button"), true);
        }

        // The version file the stand-in server answers; the app's addresses point at it.
        LicenceServer Serve(string json)
        {
            // The JSON is written under Device, then a listener on a free port serves that file,
            // and ServerUrl is pointed at it so the menu's version request reaches it.
            Directory.CreateDirectory(Device);
            string file = Path.Combine(Device, "version.json");
            File.WriteAllText(file, json);
            LicenceServer server = LicenceServer.Start(FreePort(), file);
            Scenes.ServerUrl = "http://127.0.0.1:" + server.Port + "/";
            return server;
        }

        // A gift service that refuses every request with HTTP 400 and the given errcode.
        static HttpListener Refuse(string errcode, out string url)
        {
            // A free local port gives each test its own prefix.
            url = "http://127.0.0.1:" + FreePort() + "/";
            HttpListener web = new HttpListener();
            web.Prefixes.Add(url);
            web.Start();
            // The body carries the code inside an array, for example {"errcode":["1023"]}.
            byte[] body = Encoding.UTF8.GetBytes("{\"errcode\":[\"" + errcode + "\"]}");
            Task.Run(() =>
            {
                try
                {
                    // Answers requests until the listener is disposed; GetContext then throws, and
                    // the exception ends the loop.
                    while (true)
                    {
                        HttpListenerResponse response = web.GetContext().Response;
                        response.StatusCode = 400;
                        response.Close(body, false);
                    }
                }
                catch (Exception)
                {
                }
            });
            return web;
        }

        [Fact]
        public void J1_SplashLoadsTheMenuAfterThreeSecondsAndTracksTheSession()
        {
            const string session = "TalkingData SessionStarted YOUR_TALKINGDATA_OFFICIAL_APP_KEY 100\n";
            Load("Start");
            // The session-start line is logged as soon as the splash scene loads.
            Assert.EndsWith(session, Output);
            Run("wait 4.5\npress StudioBtn\npause\nresume");
            Assert.Equal("Start", Player.CurrentScene);
            Assert.Contains("OpenURL http://www.studio.example/", Output);
            // Pausing logs the session stop and resuming logs a fresh session start, in that order
            // after the echoed commands.
            Assert.EndsWith("> pause\nTalkingData SessionStoped\n> resume\n" + session, Output);
            Run("wait 0.5");
            Assert.Equal("ARBodyMenu", Player.CurrentScene);
            // Destroying the persistent info manager ends the session; Unity destroys at the end
            // of a frame, hence the Step before checking.
            UnityEngine.Object.Destroy(ARBodyInfoManager.Instance.gameObject);
            Player.Step();
            Assert.EndsWith("TalkingData SessionStoped\n", Output);
        }

        [Theory]
        [InlineData(false, "Sea/VerificationPage1")]
        [InlineData(true, "Part_4_ChooesBook")]
        public void J3_StartBtnPlaysItsAnimationThenShowsTheLicencePageOrTheBooks(bool licensed, string page)
        {
            Start(licensed);
            Run("press StartBtn");
            // The button's mask shows at once while the target page stays hidden; 0.3 s later the
            // mask is gone and the page is up.
            Assert.True(Shown("StartBtnMask"));
            Assert.False(Shown(page));
            Run("wait 0.3");
            Assert.False(Shown("StartBtnMask"));
            Assert.True(Shown(page));
            Assert.False(Shown("Main Camera"));
        }

        [Fact]
        public void J3_ToAuthStartsTheMenuOnceAndButtonNoClosesIt()
        {
            // The static flag makes the menu open the licence page on its own, and it is cleared
            // so this happens only once.
            ARBodyMenuUI.ToAuth = true;
            Start();
            Run("wait 0.3");
            Assert.False(ARBodyMenuUI.ToAuth);
            Assert.True(Shown("VerificationPage1"));
            Run("press VerificationPage1/Button_no");
            Assert.False(Shown("VerificationPage1"));
            Assert.True(Shown("Main Camera"));
        }

        [Fact]
        public void J4_DeviceAndScannedCodeAreRefused()
        {
            Start();
            // With the device check refused, the app is unlicensed and the gift button stays
            // inactive.
            Assert.False(RegisterSYVEREL.isAuth);
            Assert.False(Find("Registered_button").activeSelf);
            Run("press StartBtn\nwait 0.3\npress CodesBtn_Verificaty\nscan CODE");
            Assert.True(Shown("VerificationPage2"));
            Assert.Equal("授权码错误", Text("VerificationPage2/Label1"));
        }

        [Theory]
        [InlineData(false, "请检查网络")]
        [InlineData(true, "连接服务器失败,请稍后再试")]
        public void J4_ScannedCodeWithoutTheServerShowsWhy(bool reachable, string reason)
        {
            if (reachable)
            {
                // The address points at a free port where nothing listens, so the request is made
                // and fails; the unreachable case never sends one, which the _www.text log line
                // tells apart.
                Scenes.ServerUrl = "http://127.0.0.1:" + FreePort() + "/";
            }
            else
            {
                Application.internetReachability = NetworkReachability.NotReachable;
            }
            Start();
            Run("press StartBtn\nwait 0.3\npress CodesBtn_Verificaty\nscan CODE");
            Assert.Equal(reason, Text("VerificationPage2/Label1"));
            Assert.Equal(reachable, Output.Contains("_www.text"));
        }

        [Fact]
        public void J4_DevBuildTurnsLoggingOn()
        {
            Application.internetReachability = NetworkReachability.NotReachable;
            Player.LoadScene("Start");
            // The build type is set on the persistent manager in the splash scene, before the menu
            // scene whose startup reads it.
            ARBodyInfoManager.Instance.info.versionType = ARBodyInfoManager.BookType.Dev;
            Debuger.EnableLog = false;
            Player.LoadScene("ARBodyMenu");
            // One frame runs the menu's startup, which turns both logging switches on for a dev
            // build.
            Player.Step();
            Assert.True(Debuger.EnableLog);
            Assert.True(Debuger.EnableLogOnScreen);
        }

        [Fact]
        public void J5_QuickPlayShowsBookOneAndLoadsItsScene()
        {
            Start();
            Run("press StartBtn\nwait 0.3\npress ExperienceBtn");
            Assert.False(Shown("VerificationPage1"));
            Assert.Equal("Book1", Cover);
            // Quick play skips the licence page and goes straight to book one with its sound.
            Assert.Contains("Sound SoundSpeaker: ARBody_HandsAndFeet2", Output);
            LoadsAfterTwoSeconds("ARBodyMenu", "ARBook_1_HandsAndFeet");
        }

        [Fact]
        public void J6_ChoosingABookBlocksClicksShowsItsCoverAndLoadsIt()
        {
            Start(true);
            Ui.ClickTypeBtn(Find("Part_4_ChooesBook/ARBook_3_Mouth"), true);
            // canClick turns false while the chosen book loads, so other buttons are ignored.
            Assert.False(Ui.canClick);
            Assert.True(Shown("Part_6_JumpBook"));
            Assert.Equal("Book3", Cover);
            Assert.Contains("Sound SoundSpeaker: ARBody_Mouth2", Output);
            LoadsAfterTwoSeconds("ARBodyMenu", "ARBook_3_Mouth");
        }

        [Fact]
        public void J7_HelpVideoPlaysPausesResumesAndReturns()
        {
            Start();
            Run("press HelpBtn\nwait 0.5");
            // The help press turns the Sea to 90 degrees and shows the video page with its start
            // image.
            Assert.Equal(90f, SeaZ, 3);
            Assert.True(Shown("ShowVideoPage"));
            UITexture button = Find("VideoCtrlBtn").GetComponent<UITexture>();
            Assert.Equal("Button_start", button.mainTexture.name);
            AudioSource audio = Find("BBPlane").GetComponent<AudioSource>();
            // Pressing the control hides the page and starts the movie's audio.
            Run("press VideoCtrlBtn");
            Assert.False(Shown("ShowVideoPage"));
            Assert.True(audio.isPlaying);
            Run("wait 1\npress VideoCtrlBtn");
            Assert.Equal("Button_stop", button.mainTexture.name);
            Assert.False(audio.isPlaying);
            // Paused for 5 s, so playback resumes from the 1 s mark and needs 9 more seconds to
            // finish.
            Run("wait 5\npress VideoCtrlBtn");
            Assert.True(audio.isPlaying);
            // The 10 s movie goes on from 1 s.
            Run("wait 9.5");
            Assert.Contains("ogv finished", Output);
            Run("press HelpReturnBtn\nwait 0.5");
            Assert.Contains("ogv stop", Output);
            Assert.True(Shown("ShowVideoPage"));
            // Returning stops the movie, turns the Sea back to 0 and restores the camera.
            Assert.Equal(0f, SeaZ, 3);
            Assert.True(Shown("Main Camera"));
        }

        [Fact]
        public void J8_HoldingTheFingerThreeSecondsTurnsToTheMorePages()
        {
            OpenMore();
            Assert.False(Shown("VerifyManager/Main"));
            Assert.Equal(270f, SeaZ, 3);
            // The second tab starts raised to y 250 with its page showing.
            Assert.Equal(250f, Find("Table_2_EarlyEducation").transform.localPosition.y);
            Assert.True(Shown("Page_2_EarlyEducation"));
            Assert.False(Shown("Registered_button"));
            Assert.False(Shown("Main Camera"));
            Run("press MoreReturnBtn\nwait 0.5");
            Assert.Equal(0f, SeaZ, 3);
            Assert.True(Shown("Main Camera"));
        }

        [Fact]
        public void J8_EarlyReleaseResetsTheHoldAndCloseBtnRestoresTheCamera()
        {
            Start();
            // The finger is released after 2 s; even after 4 s the check page stays open and the
            // Sea has not turned.
            Run("press MoreBtn\nhold FingerBtn 2\nwait 4");
            Assert.True(Shown("VerifyManager/Main"));
            Assert.Equal(0f, SeaZ);
            Assert.False(Shown("Main Camera"));
            Run("press Main/CloseBtn");
            Assert.False(Shown("VerifyManager/Main"));
            Assert.True(Shown("Main Camera"));
        }

        [Theory]
        [InlineData("1_ChildrensBooks", "http://shop.kidsbooks.example/vshop/index")]
        [InlineData("2_EarlyEducation", "http://www.kidsbooks.example/")]
        [InlineData("3_TreasureBox", "http://www.kidsbooks.example/magicbox")]
        [InlineData("4_ARMagicCard", "http://www.kidsbooks.example/magiccard/")]
        public void J8_EachTabRaisesItselfAndItsPageOpensItsAddress(string tab, string url)
        {
            OpenMore();
            Run("press Table_" + tab + "\npress Page_" + tab + "/FindOutMoreBtn");
            Assert.Equal(250f, Find("Table_" + tab).transform.localPosition.y);
            // Exactly one tab is raised and exactly one page is active after switching.
            Assert.Single(Ui.tableList, t => t.transform.localPosition.y == 250f);
            Assert.Single(Ui.pageList, p => p.activeSelf);
            Assert.True(Shown("Page_" + tab));
            Assert.Contains("OpenURL " + url, Output);
        }

        [Theory]
        [InlineData("WeChatBtn", "WeChat", "menu_WeChat")]
        [InlineData("MomentsBtn", "WeChatMoments", "menu_Moments")]
        public void J9_ShareButtonSharesTheAppPageAfterTheCheck(string button, string platform, string track)
        {
            Start();
            Run("press " + button + "\nhold FingerBtn 3");
            Assert.Contains("TalkingData TrackEvent " + track, Output);
            // The share carries the icon path under persistentDataPath and the share URL.
            Assert.Contains("ShareSDK " + platform + " type 4 image " + Application.persistentDataPath + "/ARBodyIcon.png url http://share.arbody.example/app", Output);
            Assert.False(Shown("ShareFailurePage"));
            Assert.True(Shown("Main Camera"));
        }

        [Fact]
        public void J9_ShareWithoutTheIconShowsTheFailurePage()
        {
            Start();
            // Without the icon file the share cannot be built and the failure page appears.
            File.Delete(Application.persistentDataPath + "/ARBodyIcon.png");
            Run("press WeChatBtn\nhold FingerBtn 3");
            Assert.True(Shown("ShareFailurePage"));
        }

        [Theory]
        [InlineData("UpdateBtn")]
        [InlineData("CancelBtn")]
        public void J10_NewerVersionShowsTheUpdatePage(string button)
        {
            // The server is disposed after Start because the version request finishes during
            // Start's wait.
            using (Serve(Share + "1.0.1\"}"))
            {
                Start();
            }
            Assert.True(Shown("Part_5_Update"));
            Assert.False(Shown("Main Camera"));
            Run("press " + button);
            Assert.False(Shown("Part_5_Update"));
            // Only Cancel brings the camera back, and only Update opens the download address.
            Assert.Equal(button == "CancelBtn", Shown("Main Camera"));
            Assert.Equal(button == "UpdateBtn", Output.Contains("OpenURL http://d.example/app.apk"));
        }

        [Fact]
        public void J10_ShareUrlIsKeptForTheNextStartAndAnEqualVersionDoesNothing()
        {
            using (Serve(Share + "1.0.0\"}"))
            {
                Start();
            }
            Assert.False(Shown("Part_5_Update"));
            // An equal version leaves the update page shut and the check flag cleared.
            Assert.False(ARBodyInfoManager.Instance.isCheckVersion);
            // After a full reset and a reload with no server, the share URL still comes back, so
            // it was stored by the earlier start.
            Player.Reset();
            Scenes.Register();
            Load("ARBodyMenu");
            Assert.Equal("http://s.example/app", ARBodyInfoManager.Instance.info.shareurl);
        }

        [Fact]
        public void J10_BadJsonIsLogged()
        {
            using (Serve("not json"))
            {
                Start();
            }
            // A body that is not JSON is logged instead of being parsed.
            Assert.Contains("错误json", Output);
        }

        [Theory]
        [InlineData("1.2.3", "2.0.0", true)]
        [InlineData("1.2.3", "1.3.0", true)]
        [InlineData("1.2.3", "1.2.4", true)]
        [InlineData("1.2.3", "1.2.3", false)]
        [InlineData("1.2.3", "1.1.9", false)]
        [InlineData("1.2.3", "0.9.9", false)]
        public void J10_CheckVersionComparesMajorMinorPatch(string local, string server, bool newer)
        {
            // Major, minor and patch are compared in that order: 1.3.0 is newer than 1.2.3 despite
            // its smaller patch, and 1.1.9 is older despite its larger one.
            Assert.Equal(newer, ARBodyMenuUI.CheckVersion(local, server));
        }

        [Fact]
        public void J11_GiftPageOpensClearedAndDownloadOpensTheCompanionApp()
        {
            Start();
            // The text typed here should be wiped when the gift page opens.
            Run("type EnterBox1/Label 138\ntype EnterBox2/Label 12\ntype ErrorLabel x");
            Ui.ClickBtn(Find("Registered_button"), true);
            Assert.True(Shown("RegisteredPage1"));
            Assert.All(new[] { "EnterBox1/Label", "EnterBox2/Label", "ErrorLabel" }, p => Assert.Empty(Text(p)));
            Ui.ClickBtn(Find("DownloadBtn"), true);
            Assert.Contains("OpenURL " + ARBodyInfo.BrisaBexPath, Output);
        }

        [Fact]
        public void J11_CodeRequestWipesAShortPhoneElseCountsDownAMinute()
        {
            OpenGift();
            // A 10-digit phone number clears the field and shows the phone error.
            Run("type EnterBox1/Label 1380013800\npress CodesBtn");
            Assert.Empty(Text("EnterBox1/Label"));
            Assert.Equal("手机号码输入错误", Text("ErrorLabel"));
            // With 11 digits the code is requested, the button hides, and a countdown starts at 59
            // after one second.
            Run("type EnterBox1/Label 13800138000\npress CodesBtn\nwait 1");
            // Sent: the stand-in has no gift left to send (1012), which the page does not show.
            Assert.Equal("手机号码输入错误", Text("ErrorLabel"));
            Assert.False(Shown("CodesBtn"));
            Assert.True(Shown("ReciprocalLable"));
            Assert.Equal("59", Text("ReciprocalLable"));
            // After 60 s in all the countdown reads 0, then hides and the button returns.
            Run("wait 59");
            Assert.Equal("0", Text("ReciprocalLable"));
            Assert.False(Shown("ReciprocalLable"));
            Assert.True(Shown("CodesBtn"));
        }

        [Theory]
        [InlineData("1380013800", "123456", "手机号码规格错误")]
        [InlineData("13800138000", "12345", "验证码错误")]
        public void J11_SubmitNeedsElevenAndSixCharacters(string phone, string code, string error)
        {
            OpenGift();
            // A 10-digit phone or a 5-character code fails locally, so the registration request is
            // never logged.
            Run("type EnterBox1/Label " + phone + "\ntype EnterBox2/Label " + code + "\npress Button_yes");
            Assert.Equal(error, Text("ErrorLabel"));
            Assert.DoesNotContain("注册VIP", Output);
        }

        [Theory]
        [InlineData("1022", "验证码错误", false)]
        [InlineData("1023", "以注册过了", true)]
        public void J11_SubmitRefusalsSetTheErrorAndFlags(string errcode, string error, bool registered)
        {
            OpenGift();
            // The refusing listener stands behind RegisterPath only while the submit runs; 1022
            // maps to the code error and 1023 to already registered.
            using (Refuse(errcode, out string url))
            {
                RegisterSYVEREL.Instance.RegisterPath = url;
                Run("type EnterBox1/Label 13800138000\ntype EnterBox2/Label 123456\npress Button_yes");
            }
            Assert.Equal(error, Text("ErrorLabel"));
            // Only the already-registered refusal marks the app registered and stores the
            // registerVIP key.
            Assert.Equal(registered, RegisterSYVEREL.Instance.isRegister);
            Assert.Equal(registered, PlayerPrefs.HasKey("registerVIP"));
        }

        [Fact]
        public void J11_NotYetRegisteredShowsTheGiftButton()
        {
            // The stored auth state is set before the menu starts, so startup takes the licensed,
            // not-yet-registered path.
            PlayerPrefs.SetInt("authed", 1);
            PlayerPrefs.SetString("authCode", "CODE");
            RegisterSYVEREL.isAuth = true;
            Start();
            Assert.True(Find("Registered_button").activeSelf);
            Assert.DoesNotContain("Exception:", Output);
        }

        [Fact]
        public void J12_ReturnBtnRestoresTheMenu()
        {
            Start(true);
            Run("press StartBtn\nwait 0.3\npress Part_4_ChooesBook/ReturnBtn");
            Assert.True(Shown("Main Camera"));
            // Return shows the three main parts again and hides the book list, update and jump
            // pages.
            Assert.True(Shown("Sea/Part_1_Game") && Shown("Sea/Part_2_Help") && Shown("Sea/Part_4_More"));
            Assert.False(Shown("Part_4_ChooesBook") || Shown("Part_5_Update") || Shown("Part_6_JumpBook"));
        }
    }
}
