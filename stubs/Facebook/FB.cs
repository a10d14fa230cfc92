// Stand-in for the Facebook SDK (FB, FBResult): the called members only. A sign-in service that
// cannot be reached here: Login never signs anyone in and answers with an error. Only a test's
// own call to FB.SignInForTest signs a user in.
using System;

public class FBResult
{
    public string Error;
    public string Text;
}

public static class FB
{
    static string userId = "";

    /// <summary>The signed-in user's id; empty while signed out.</summary>
    public static string UserId
    {
        get { return userId; }
    }

    public static bool IsLoggedIn
    {
        get { return !string.IsNullOrEmpty(userId); }
    }

    /// <summary>The SDK is ready at once.</summary>
    public static void Init(Action onInitComplete)
    {
        if (onInitComplete != null)
            onInitComplete();
    }

    /// <summary>No sign-in can happen here: the callback gets an error and the state stays as it is.</summary>
    public static void Login(string scope, Action<FBResult> callback)
    {
        if (callback != null)
            callback(new FBResult { Error = "Facebook is not available", Text = string.Empty });
    }

    public static void Logout()
    {
        userId = "";
    }

    /// <summary>For tests only: signs the given user in.</summary>
    public static void SignInForTest(string id)
    {
        userId = id ?? "";
    }
}
