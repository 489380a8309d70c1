// Plain stand-in for UnityEngine's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms):
// the local user is signed in; achievement progress is printed as "[achievement] id progress".
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        class LocalUser : ILocalUser
        {
            public bool authenticated => true;
        }

        public static ILocalUser localUser { get; } = new LocalUser();

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Console.WriteLine("[achievement] " + achievementID + " " + progress);
            callback?.Invoke(true);
        }
    }
}
