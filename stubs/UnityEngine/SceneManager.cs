// Plain stand-in for the Unity engine type UnityEngine.SceneManagement.SceneManager. The switch
// itself is Engine.LoadScene: the scene's objects go, then the host's Engine.SceneBuilder builds
// the named scene (names compared ignoring case by the host).
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Switches at the end of the current frame.</summary>
        public static void LoadScene(string sceneName) => Engine.RequestScene(sceneName, null);

        /// <summary>Switches at the end of the first frame in which allowSceneActivation is true;
        /// progress stays 0.9 until then.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation(true);
            Engine.RequestScene(sceneName, op);
            return op;
        }
    }
}
