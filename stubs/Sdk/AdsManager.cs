// Stands in for the ad SDK's AdsManager: no ads here; each call is recorded in Calls, and a rewarded video is never watched unless a test sets TestRewardsVideos.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

public static class AdsManager
{
    public static readonly List<string> Calls = new List<string>();

    /// <summary>
    /// Only tests set this: then WatchVideo counts as watched to the end and gives its reward.
    /// </summary>
    public static bool TestRewardsVideos;

    /// <summary>Where the calls are printed; null prints nothing.</summary>
    public static Action<string> Print = Console.WriteLine;

    static void Record(string call)
    {
        Calls.Add(call);
        Print?.Invoke("[Ads] " + call);
    }

    public static void InitBanner()
    {
        Record("InitBanner");
    }

    public static void DestoryBanner()
    {
        Record("DestoryBanner");
    }

    public static void InitIntl()
    {
        Record("InitIntl");
    }

    public static void LoadVideo()
    {
        Record("LoadVideo");
    }

    /// <summary>
    /// Video 1's reward is sent to the open scene's MianController.UnLockItem, as the ad plug-in's
    /// message to a scene object would be (found by name: this assembly cannot see the game's).
    /// </summary>
    public static void WatchVideo(int id)
    {
        Record("WatchVideo(" + id + ")");
        if (!TestRewardsVideos || id != 1)
        {
            return;
        }
        Type type = AppDomain.CurrentDomain.GetAssemblies()
            .Select(a => a.GetType("ChildPaintGame.MianController")).FirstOrDefault(t => t != null);
        if (type == null)
        {
            return;
        }
        MethodInfo find = typeof(UnityEngine.Object).GetMethods().First(m => m.Name == "FindObjectOfType"
            && m.IsGenericMethodDefinition && m.GetParameters().All(p => p.IsOptional));
        object[] args = find.GetParameters().Select(p => p.DefaultValue).ToArray();
        UnityEngine.Object receiver = (UnityEngine.Object)find.MakeGenericMethod(type).Invoke(null, args);
        if (receiver != null)
        {
            type.GetMethod("UnLockItem").Invoke(receiver, null);
        }
    }
}
