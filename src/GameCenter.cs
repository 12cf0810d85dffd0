using UnityEngine;
using System.Runtime.InteropServices;

public class GameCenter : MonoBehaviour
{
    //-- Callback Methods -----------------------------------------------------
    public delegate void VoidBoolParamFn(bool a_status);
    private static VoidBoolParamFn onScoreRecordedFn;
    private static VoidBoolParamFn onAchievementRecordedFn;

    //-- Native Code Helper Methods -------------------------------------------
#if UNITY_IPHONE
    [DllImport ("__Internal")]
    private static extern bool GC_InitializeGameCenter();

    [DllImport ("__Internal")]
    private static extern bool GC_IsAuthenticated();

    [DllImport ("__Internal")]
    private static extern void GC_AuthenticateUser();

    [DllImport ("__Internal")]
    private static extern void GC_DisplayLeaderboard(string a_name);

    [DllImport ("__Internal")]
    private static extern void GC_DisplayAchievements();

    [DllImport ("__Internal")]
    private static extern void GC_PublishScore(long a_score, string a_category);

    [DllImport ("__Internal")]
    private static extern void GC_PublishAchievement(string a_name);

    [DllImport ("__Internal")]
    private static extern void GC_VisualNotify(string a_title, string a_message);
#endif
    //-- C# Static Methods For Interfacing With Native Code -------------------
    public static bool InitializeGameCenter()
    {
#if UNITY_IPHONE
        return GC_InitializeGameCenter();
#else
        return false;
#endif
    }

    public static bool IsAuthenticated()
    {
#if UNITY_IPHONE
        return GC_IsAuthenticated();
#else
        return false;
#endif
    }

    public static int AuthenticateUser()
    {
#if UNITY_IPHONE
        GC_AuthenticateUser();
        return 0;
#else
        return 0;
#endif
    }

    public static int DisplayLeaderboard(string a_name)
    {
#if UNITY_IPHONE
        GC_DisplayLeaderboard(a_name);
        return 0;
#else
        return 0;
#endif
    }

    public static int DisplayAchievements()
    {
#if UNITY_IPHONE
        GC_DisplayAchievements();
        return 0;
#else
        return 0;
#endif
    }

    public static int PublishScore(long a_score, string a_category, VoidBoolParamFn a_fn)
    {
        onScoreRecordedFn = a_fn;

#if UNITY_IPHONE
        GC_PublishScore(a_score, a_category);
        return 0;
#else
        return -1;
#endif
    }

    public static int PublishAchievement(string a_name, VoidBoolParamFn a_fn)
    {
        onAchievementRecordedFn = a_fn;

#if UNITY_IPHONE
        GC_PublishAchievement(a_name);
        return 0;
#else
        return -1;
#endif
    }

    public static void VisualNotify(string a_title, string a_message)
    {
#if UNITY_IPHONE
        GC_VisualNotify(a_title, a_message);
#endif
    }

    //-- Callback Methods -----------------------------------------------------
    public static void OnAchievementRecorded(bool a_status)
    {
        if(onAchievementRecordedFn != null)
            onAchievementRecordedFn(a_status);
    }

    public static void OnScoreRecorded(bool a_status)
    {
        if(onScoreRecordedFn != null)
            onScoreRecordedFn(a_status);
    }

    public static void OnAuthenticationChanged(bool a_status)
    {
    }
}
