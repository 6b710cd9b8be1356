// Stand-in for the Facebook SDK (Facebook.Unity) and its Graph server, a sign-in service: the player signs in at
// once and is granted what is asked; the graph is a small one in memory: the player and the friends the host adds.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity;

public delegate void FacebookDelegate<T>(T result);

public enum HttpMethod { GET, POST }

public interface IGraphResult {
    string Error { get; }
    bool Cancelled { get; }
    IDictionary<string, object> ResultDictionary { get; }
    Texture2D Texture { get; }
}

public interface ILoginResult { }

class Result : IGraphResult, ILoginResult {
    public string Error { get; set; }
    public bool Cancelled => false;
    public IDictionary<string, object> ResultDictionary { get; set; }
    public Texture2D Texture { get; set; }
}

public class AccessToken {
    public static AccessToken CurrentAccessToken { get; internal set; }
    public IEnumerable<string> Permissions { get; internal set; }
}

public static class FB {
    record Friend(string id, string name, int? score);

    static readonly List<Friend> friends = new();
    static int? playerScore;
    /// The photos posted, with their captions.
    public static readonly List<(byte[] image, string caption)> photos = new();

    public static bool IsInitialized { get; private set; }
    public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;
    public static void Init() => IsInitialized = true;

    /// Host-facing: a new graph, nobody signed in.
    public static void Reset() {
        friends.Clear();
        photos.Clear();
        playerScore = null;
        AccessToken.CurrentAccessToken = null;
    }

    /// Host-facing: a friend of the player, with a score in this game or none.
    public static void AddFriend(string name, int? score) => friends.Add(new Friend("f" + friends.Count, name, score));

    public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback) => LogIn(permissions, callback);
    public static void LogInWithPublishPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback) => LogIn(permissions, callback);

    static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback) {
        AccessToken.CurrentAccessToken = new AccessToken { Permissions = (AccessToken.CurrentAccessToken?.Permissions ?? permissions).Union(permissions).ToList() };
        callback(new Result());
    }

    public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, WWWForm formData = null) {
        var result = new Result();
        string path = query.Split('?')[0], request = method + " " + path;
        bool publish = IsLoggedIn && AccessToken.CurrentAccessToken.Permissions.Contains("publish_actions");
        if (request == "GET /app/scores") {
            result.ResultDictionary = Data(friends.Prepend(new Friend("me", "Me", playerScore)).Where(f => f.score != null).OrderByDescending(f => f.score));
        } else if (request == "GET /me/invitable_friends") {
            result.ResultDictionary = Data(friends.Where(f => f.score == null));
        } else if (method == HttpMethod.GET && path.EndsWith("/picture")) {
            result.Texture = new Texture2D(128, 128);
        } else if (publish && request == "POST /me/scores") {
            playerScore = int.Parse((string)formData.fields["score"]);
        } else if (publish && request == "POST /me/photos") {
            photos.Add(((byte[])formData.fields["image"], (string)formData.fields["caption"]));
        } else {
            result.Error = "(#200) refused";
        }
        Debug.Log("[facebook] " + request + string.Concat(formData?.fields.Select(f => " " + f.Key + "=" + f.Value) ?? []) + " " + result.Error);
        callback?.Invoke(result);
    }

    /// Each friend as the graph gives it: id, name, picture and any score.
    static Dictionary<string, object> Data(IEnumerable<Friend> entries) => new() {
        ["data"] = entries.Select(f => {
            var entry = new Dictionary<string, object> { ["id"] = f.id, ["name"] = f.name, ["picture"] = "picture/" + f.id };
            if (f.score != null) entry["score"] = f.score;
            return (object)entry;
        }).ToList()
    };
}
