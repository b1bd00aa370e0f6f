// Stand-in for the social SDK (FB, FBResult): signing in always succeeds, and a post is printed
// instead of sent. No network.
using System;

public delegate void InitDelegate();
public delegate void FacebookDelegate(FBResult result);

public class FBResult
{
}

public static class FB
{
    public static bool IsLoggedIn { get; private set; }

    public static void Init(InitDelegate onInitComplete)
    {
        onInitComplete();
    }

    public static void Login(string scope, FacebookDelegate callback)
    {
        IsLoggedIn = true;
        Console.WriteLine("Facebook: signed in");
        callback(new FBResult());
    }

    public static void Feed(string link = "", string linkName = "", string linkCaption = "", string linkDescription = "", string picture = "")
    {
        Console.WriteLine("Facebook post: " + linkName + " | " + linkCaption + " | " + linkDescription + " | " + link + " | " + picture);
    }
}
