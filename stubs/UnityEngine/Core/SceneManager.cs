// Stand-in for the Unity engine: UnityEngine.SceneManagement (build settings filled by RegisterScene, scene loads).
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    internal sealed class SceneData
    {
        public int buildIndex;
    }

    public struct Scene
    {
        readonly SceneData m_Data;
        internal Scene(SceneData data) { m_Data = data; }
        public int buildIndex => m_Data?.buildIndex ?? -1;
    }

    public static class SceneManager
    {
        static readonly SortedDictionary<int, Action> s_Build = new SortedDictionary<int, Action>();
        static readonly List<(AsyncOperation op, int index, int frame)> s_Pending = new List<(AsyncOperation, int, int)>();
        static SceneData s_Active, s_Dont;
        internal static SceneData DontDestroyScene => s_Dont ??= new SceneData { buildIndex = -1 };
        internal static SceneData CurrentScene => s_Active ??= new SceneData { buildIndex = -1 };

        public static void RegisterScene(int buildIndex, Action build) => s_Build[buildIndex] = build;
        public static Scene GetActiveScene() => new Scene(CurrentScene);

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => Request(sceneBuildIndex);

        static AsyncOperation Request(int index)
        {
            if (!s_Build.ContainsKey(index))
            {
                Debug.LogError("Scene with build index " + index + " couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            var op = new AsyncOperation();
            s_Pending.Add((op, index, Time.frameCount));
            return op;
        }

        internal static void Process()
        {
            if (s_Pending.Count == 0) return;
            var (op, index, frame) = s_Pending[0];
            if (frame >= Time.frameCount) return;
            op.SetProgress(0.9f);
            if (!op.allowSceneActivation) return;
            s_Pending.RemoveAt(0);
            LoadNow(index);
            op.Complete();
        }

        internal static void LoadNow(int index)
        {
            if (!s_Build.TryGetValue(index, out Action build)) { Debug.LogError("Scene with build index " + index + " couldn't be loaded because it has not been added to the build settings"); return; }
            SceneData old = s_Active;
            s_Active = new SceneData { buildIndex = index };
            foreach (GameObject g in EngineLoop.RootObjects)
                if (g.m_Scene == old && old != null)
                {
                    // Objects made before any scene load, in a scene with build index -1, move
                    // into the new scene instead of being destroyed; in Unity a single-mode load
                    // destroys every object of the previous scene that is not marked
                    // DontDestroyOnLoad.
                    if (old.buildIndex < 0) g.m_Scene = s_Active; else EngineLoop.DestroyNow(g);
                }
            Time.LevelLoaded();
            EngineLoop.s_Defer++;
            try { build(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { EngineLoop.s_Defer--; }
            EngineLoop.SyncAll();
        }

        internal static void Reset() { s_Build.Clear(); s_Pending.Clear(); s_Active = s_Dont = null; }
    }
}
