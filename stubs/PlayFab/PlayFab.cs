// Stand-in for the PlayFab SDK (PlayFab, PlayFab.ClientModels, PlayFab.AdminModels): the game's
// server, which cannot be had here. Sign-in succeeds; title data and content files come from a
// folder (PlayFabSettings.ContentFolder): titledata.json holds the title data, content/ the files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using PlayFab.AdminModels;
using PlayFab.ClientModels;

namespace PlayFab
{
    public static class PlayFabSettings
    {
        public static string TitleId;
        public static string DeveloperSecretKey;
        /// <summary>The folder the server's data comes from: PLAYFAB_CONTENT, else the sample beside the program.</summary>
        public static string ContentFolder { get; set; } =
            Environment.GetEnvironmentVariable("PLAYFAB_CONTENT") ?? Path.Combine(AppContext.BaseDirectory, "PlayFabSample");
        internal static string Content => Path.Combine(ContentFolder, "content");
    }

    public class PlayFabError
    {
        public string Error;
        public string ErrorMessage;
    }

    public static class PlayFabClientAPI
    {
        /// <summary>
        /// Calls back at once and always succeeds, ignoring TitleId and CreateAccount, and the
        /// PlayFabId is the CustomId itself; PlayFab's server assigns its own id and calls back
        /// only after a web request.
        /// </summary>
        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback) =>
            resultCallback(new LoginResult { PlayFabId = request.CustomId });

        public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            string file = Path.Combine(PlayFabSettings.ContentFolder, "titledata.json");
            if (!File.Exists(file)) { errorCallback(new PlayFabError { Error = "NotFound", ErrorMessage = "no title data" }); return; }
            var all = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file));
            resultCallback(new GetTitleDataResult { Data = all.Where(p => request.Keys == null || request.Keys.Contains(p.Key)).ToDictionary(p => p.Key, p => p.Value) });
        }

        public static void GetContentDownloadUrl(GetContentDownloadUrlRequest request, Action<GetContentDownloadUrlResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            string file = Path.Combine(PlayFabSettings.Content, request.Key);
            // The URL is a file URI under the content folder, built whether or not that file
            // exists; PlayFab gives a web download URL instead.
            resultCallback(new GetContentDownloadUrlResult { URL = new Uri(Path.GetFullPath(file)).AbsoluteUri, Request = request });
        }
    }

    public static class PlayFabAdminAPI
    {
        /// <summary>The content folder's files, as keys "folder/file".</summary>
        public static void GetContentList(GetContentListRequest request, Action<GetContentListResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            string root = PlayFabSettings.Content;
            var files = Directory.Exists(root) ? Directory.GetFiles(root, "*", SearchOption.AllDirectories).OrderBy(f => f).ToList() : new List<string>();
            resultCallback(new GetContentListResult
            {
                Contents = files.Select(f => new ContentInfo { Key = Path.GetRelativePath(root, f).Replace('\\', '/') }).ToList(),
            });
        }
    }

    /// <summary>PlayFab's JSON helper, handed on to System.Text.Json.</summary>
    public static class SimpleJson
    {
        static readonly JsonSerializerOptions s_options = new JsonSerializerOptions { IncludeFields = true };
        public static string SerializeObject(object json) => JsonSerializer.Serialize(json, json.GetType(), s_options);
        public static T DeserializeObject<T>(string json) => JsonSerializer.Deserialize<T>(json, s_options);
    }
}

namespace PlayFab.ClientModels
{
    public class LoginWithCustomIDRequest { public string TitleId; public bool? CreateAccount; public string CustomId; }
    public class LoginResult { public string PlayFabId; }
    public class GetTitleDataRequest { public List<string> Keys; }
    public class GetTitleDataResult { public Dictionary<string, string> Data; }
    public class GetContentDownloadUrlRequest { public string Key; }
    public class GetContentDownloadUrlResult { public string URL; public object Request; }
}

namespace PlayFab.AdminModels
{
    public class GetContentListRequest { }
    public class ContentInfo { public string Key; }
    public class GetContentListResult { public List<ContentInfo> Contents; }
}
