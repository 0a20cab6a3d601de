// Stand-in for the Unity engine: namespaces src only imports. A namespace needs a public type to exist in the
// referenced assembly, so each holds one small Unity enum.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }
}

namespace UnityEngine.SocialPlatforms
{
    public enum TimeScope
    {
        Today,
        Week,
        AllTime
    }
}
