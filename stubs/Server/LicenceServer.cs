// Stand-in for the app's licence, gift and version web service: it refuses every licence and gift request.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace StubServer
{
    public sealed class LicenceServer : IDisposable
    {
        private const string AuthPath = "/api/products/10/auth/";
        private const string GiftSendPath = "/api/products/10/gift_send/";
        private const string GiftPath = "/api/products/10/gift/";
        private const string NoDevice = "{\"errcode\":[\"1004\"],\"msg\":[\"设备未授权\"]}";
        private const string WrongCode = "{\"errcode\":[\"1001\"],\"msg\":[\"授权码错误\"]}";
        private const string NoGiftLeft = "{\"errcode\":[\"1012\"]}";
        private const string WrongVerifyCode = "{\"errcode\":[\"1022\"]}";
        private const string NotTaken = "{\"errcode\":[\"1024\"]}";
        private const string NotFound = "{\"detail\":\"Not found.\"}";

        private readonly HttpListener listener = new HttpListener();
        private readonly string versionFile;
        private Task loop;

        public int Port { get; private set; }

        private LicenceServer(int port, string versionFile)
        {
            Port = port;
            this.versionFile = versionFile ?? Path.Combine(AppContext.BaseDirectory, "version.json");
        }

        public static LicenceServer Start(int port, string versionFile = null)
        {
            LicenceServer server = new LicenceServer(port, versionFile);
            server.listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            server.listener.Start();
            server.loop = Task.Run(server.Serve);
            return server;
        }

        public void Dispose()
        {
            listener.Close();
            loop.Wait(TimeSpan.FromSeconds(5));
        }

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            try
            {
                context.Response.StatusCode = 500;
                Answer(context);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Bad request: " + e.Message);
            }
            try
            {
                context.Response.Close();
            }
            catch (Exception)
            {
            }
        }

        private void Answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = request.Url.AbsolutePath;
            if (request.HttpMethod == "POST" && path == AuthPath)
            {
                Send(context.Response, 400, HasField(request, "code") ? WrongCode : NoDevice);
            }
            else if (request.HttpMethod == "POST" && path == GiftSendPath)
            {
                Send(context.Response, 400, NoGiftLeft);
            }
            else if (request.HttpMethod == "POST" && path == GiftPath)
            {
                Send(context.Response, 400, HasField(request, "verify_code") ? WrongVerifyCode : NotTaken);
            }
            else if (request.HttpMethod == "GET" && path == "/version" && File.Exists(versionFile))
            {
                Send(context.Response, 200, File.ReadAllText(versionFile));
            }
            else
            {
                Send(context.Response, 404, NotFound);
            }
        }

        private static bool HasField(HttpListenerRequest request, string field)
        {
            string body;
            using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            foreach (string pair in body.Split('&'))
            {
                string key = pair.Split('=')[0];
                if (WebUtility.UrlDecode(key) == field)
                {
                    return true;
                }
            }
            return false;
        }

        private static void Send(HttpListenerResponse response, int status, string json)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(json);
            response.StatusCode = status;
            response.ContentType = "application/json; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}
