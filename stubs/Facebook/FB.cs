// Stand-in for the Facebook SDK (FB, FBResult): the called members only. A sign-in service that
// cannot be reached here: Login never signs anyone in and answers with an error. Only a test's
// own call signs a user in, with the name the test gives: FB.SignInForTest at once, or
// FB.SignInAtNextLoginForTest at the next Login, as if the user accepted it.
using System;

public class FBResult
{
    public string Error;
    public string Text;
}

public static class FB
{
    static string userId = "";
    static string userName = "";

    /// <summary>The signed-in user's id; empty while signed out.</summary>
    public static string UserId
    {
        get { return userId; }
    }

    /// <summary>The signed-in user's name; empty while signed out.</summary>
    public static string UserName
    {
        get { return userName; }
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

    static string nextLogin, nextName;

    /// <summary>No sign-in can happen here: the callback gets an error and the state stays as it
    /// is, unless a test has said who signs in at this login.</summary>
    public static void Login(string scope, Action<FBResult> callback)
    {
        string id = nextLogin;
        nextLogin = null;
        if (id != null)
            SignInForTest(id, nextName);
        if (callback != null)
            callback(id != null ? new FBResult { Text = "{}" } : new FBResult { Error = "Facebook is not available", Text = string.Empty });
    }

    public static void Logout()
    {
        userId = userName = "";
    }

    /// <summary>For tests only: the next Login signs the given user in.</summary>
    public static void SignInAtNextLoginForTest(string id, string name = "")
    {
        nextLogin = id;
        nextName = name;
    }

    /// <summary>For tests only: signs the given user in.</summary>
    public static void SignInForTest(string id, string name = "")
    {
        userId = id ?? "";
        userName = name ?? "";
    }
}
