using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using ARBodyHost;
using StubServer;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ARBodyTests
{
    // Each test starts from an empty player with its own device folder, the host's scenes and a
    // licence server stand-in on a free loopback port; the console is captured.
    public abstract class AppTest : IDisposable
    {
        static readonly LicenceServer server = LicenceServer.Start(FreePort());
        readonly TextWriter console = Console.Out;
        readonly StringWriter output = new StringWriter();
        protected readonly string Device = Path.Combine(Path.GetTempPath(), "arbody-test-" + Guid.NewGuid().ToString("N"));
        protected readonly Host Host = new Host();

        protected AppTest()
        {
            Environment.SetEnvironmentVariable("ARBODY_DEVICE", Device);
            Console.SetOut(output);
            Player.Reset();
            Scenes.ServerUrl = "http://127.0.0.1:" + server.Port + "/";
            RegisterSYVEREL.isAuth = false;
            ARBodyMenuUI.ToAuth = false;
            Scenes.Register();
        }

        public void Dispose()
        {
            Player.Reset();
            Console.SetOut(console);
            if (Directory.Exists(Device))
            {
                Directory.Delete(Device, true);
            }
        }

        protected string Output => output.ToString();

        protected static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        // Runs host commands, one a line.
        protected void Run(string commands)
        {
            foreach (string line in commands.Split('\n'))
            {
                Host.Execute(line);
            }
        }

        // The splash scene's kept objects, then the named scene, its Start run.
        protected void Load(string scene)
        {
            Player.LoadScene("Start");
            if (scene != "Start")
            {
                Player.LoadScene(scene);
            }
            Player.Step();
            Debuger.EnableLog = true;
        }

        // A scene change that waits for a two-second voice clip, then goes through Loading.
        protected void LoadsAfterTwoSeconds(string from, string scene)
        {
            Run("wait 1.9");
            Assert.Equal(from, Player.CurrentScene);
            Run("wait 0.2");
            Assert.Equal("Loading", Player.CurrentScene);
            Run("wait 3");
            Assert.Equal(scene, Player.CurrentScene);
        }

        protected static GameObject Find(string path)
        {
            return Host.Find(path, false);
        }

        protected static bool Shown(string path)
        {
            GameObject go = Host.Find(path, false);
            return go != null && go.activeInHierarchy;
        }
    }
}
