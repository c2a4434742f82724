// Stand-in for the ShareSDK social sharing plug-in: prints each share and answers at once.
using System.Collections;
using System.IO;
using UnityEngine;

namespace cn.sharesdk.unity3d
{
    public enum PlatformType
    {
        WeChat = 22,
        WeChatMoments = 23
    }

    public enum ResponseState
    {
        Begin,
        Success,
        Fail,
        Cancel
    }

    public delegate void EventHandler(int reqID, ResponseState state, PlatformType type, Hashtable data);

    public class ShareContent
    {
        public string ImagePath { get; private set; }
        public string Url { get; private set; }
        public int ShareType { get; private set; }

        public void SetImagePath(string imagePath)
        {
            ImagePath = imagePath;
        }

        public void SetUrl(string url)
        {
            Url = url;
        }

        public void SetShareType(int shareType)
        {
            ShareType = shareType;
        }
    }

    public class ShareSDK : MonoBehaviour
    {
        public EventHandler shareHandler;
        private int lastReqID;

        public int ShareContent(PlatformType platform, ShareContent content)
        {
            int reqID = ++lastReqID;
            Debug.Log("ShareSDK " + platform + " type " + content.ShareType + " image " + content.ImagePath
                + " url " + content.Url);
            Hashtable result = new Hashtable();
            // This stub answers inside ShareContent, before it returns, failing only when the
            // image file is missing; ShareSDK answers later, once the platform's share is done.
            ResponseState state = ResponseState.Success;
            if (string.IsNullOrEmpty(content.ImagePath) || !File.Exists(content.ImagePath))
            {
                state = ResponseState.Fail;
                result["error_msg"] = "image file not found: " + content.ImagePath;
            }
            if (shareHandler != null)
            {
                shareHandler(reqID, state, platform, result);
            }
            return reqID;
        }
    }
}
