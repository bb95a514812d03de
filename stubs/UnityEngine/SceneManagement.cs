// Stand-in for the Unity engine: UnityEngine.SceneManagement. The stand-in has one scene and no scene files:
// LoadScene only makes the scene of that build index the active one and raises sceneLoaded; no objects are loaded or destroyed.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		internal Scene(string name, int buildIndex)
		{
			this.name = name;
			this.buildIndex = buildIndex;
		}
		public string name { get; }
		public int buildIndex { get; }
	}

	public class SceneManager
	{
		static Scene active = new Scene("Main", 0);

		static SceneManager() { Engine.onReset += () => active = new Scene("Main", 0); }

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) { Load(new Scene("Scene" + sceneBuildIndex, sceneBuildIndex), mode); }

		static void Load(Scene scene, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single) active = scene;
			if (sceneLoaded != null) sceneLoaded(scene, mode);
		}
	}
}
