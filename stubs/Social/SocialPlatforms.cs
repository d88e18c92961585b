// Stand-in for Unity's UnityEngine.SocialPlatforms interfaces (ILocalUser, IAchievement).
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    /// <summary>
    /// Unity's interface also has percentCompleted.
    /// </summary>
    public interface IAchievement
    {
        string id { get; set; }
        bool completed { get; }
    }
}
