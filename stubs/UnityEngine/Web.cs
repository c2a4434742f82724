// Stand-in for Unity's WWW and WWWForm: http(s) through HttpClient in the background, file:// read at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine;

public class WWW : IDisposable
{
    /// <summary>
    /// The 10 s timeout and the disabled proxy belong to this stub; Unity's WWW has no timeout.
    /// </summary>
    private static readonly HttpClient client =
        new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(10) };

    private readonly Task request;
    private volatile bool done;
    private byte[] data = new byte[0];
    private string failure;
    private Texture2D picture;
    private AssetBundle bundle;

    public WWW(string url) : this(url, null, false)
    {
    }

    public WWW(string url, WWWForm form) : this(url, form?.data, form != null)
    {
    }

    public WWW(string url, byte[] postData) : this(url, postData, postData != null)
    {
    }

    private WWW(string url, byte[] body, bool post)
    {
        this.url = url;
        if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
        {
            // Any number of slashes: the rest is an absolute path.
            string path = "/" + Uri.UnescapeDataString(url.Substring(5)).TrimStart('/');
            try
            {
                data = File.ReadAllBytes(path);
            }
            catch (Exception)
            {
                failure = "Couldn't open file " + path;
            }
            done = true;
        }
        else if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
        {
            request = Task.Run(() => Fetch(body, post));
        }
        else
        {
            failure = "Unsupported protocol: " + url;
            done = true;
        }
    }

    public string url { get; }
    public bool isDone => done;

    // Null on success; "<code> <reason>" for a status of 400 or more; the message when no connection was made.
    public string error => done ? failure : null;

    public byte[] bytes => done ? data : new byte[0];

    public string text
    {
        get
        {
            string s = Encoding.UTF8.GetString(bytes);
            return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
        }
    }

    // A texture named after the file, sized from the PNG header.
    public Texture2D texture
    {
        get
        {
            if (picture == null)
            {
                string file = url.Split('?')[0];
                picture = Texture2D.FromPng(bytes, Path.GetFileNameWithoutExtension(Uri.UnescapeDataString(file)));
            }
            return picture;
        }
    }

    public AssetBundle assetBundle
    {
        get
        {
            if (bundle == null)
            {
                try
                {
                    // The bytes are opened as a zip archive, and Unity's own bundle files are not
                    // zip archives, so only zip data gives a bundle here.
                    bundle = new AssetBundle(bytes) { name = Path.GetFileName(url) };
                }
                catch (InvalidDataException)
                {
                    Debug.LogError("The AssetBundle '" + url + "' can't be loaded: it is not a zip archive.");
                }
            }
            return bundle;
        }
    }

    public void Dispose()
    {
    }

    // Blocks (real time, up to 10 s) until the request is done.
    internal bool WaitDone()
    {
        if (!done && request != null)
        {
            try
            {
                request.Wait(TimeSpan.FromSeconds(15));
            }
            catch (AggregateException)
            {
            }
        }
        return done;
    }

    private async Task Fetch(byte[] body, bool post)
    {
        try
        {
            HttpResponseMessage response;
            if (post)
            {
                var content = new ByteArrayContent(body ?? new byte[0]);
                content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                response = await client.PostAsync(url, content);
            }
            else
            {
                response = await client.GetAsync(url);
            }
            data = await response.Content.ReadAsByteArrayAsync();
            if ((int)response.StatusCode >= 400)
            {
                failure = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
        }
        catch (Exception e)
        {
            data = new byte[0];
            failure = e.Message;
        }
        finally
        {
            done = true;
        }
    }
}

public class WWWForm
{
    private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

    public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
    public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());

    // The url-encoded body.
    public byte[] data =>
        Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WebUtility.UrlEncode(f.Key) + "=" + WebUtility.UrlEncode(f.Value))));
}
