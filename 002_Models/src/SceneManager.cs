/*
 * Keeps a doubly linked history of scenes whose head is a static current scene. Change appends a
 * scene, and Back and BackToAndGoTo step back to an earlier one, cutting off everything after it.
 * Each move that succeeds disables all KGui buttons and then creates a fresh object with a
 * SceneManager. That object's Start resets the time scale and additively loads the Loading scene.
 * The first Change puts a Splash root in front of the new scene, and that root has shouldBack
 * false.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = System.Object;

using KGui;

public class Scene
{
	public Scene previous;
	public Scene next;
	public string name;
	public Hashtable data;
	public bool loading = true;
	public bool shouldBack = true;

	public Scene (string name)
	{
		this.name = name;
	}

	/// <summary>
	/// True before any scene exists or when nothing precedes this one.
	/// </summary>
	public bool isRoot {
		get {
			if (SceneManager.currentScene == null)
				return true;
			return previous == null;
		}
	}

	public override string ToString ()
	{
		return string.Format ("{0}:\n{1}: {2}\n{3}: {4}\n{5}: {6}\n{7}: {8}\n{9}: {10}\n{11}: {12}\n{13}: {14}\n",
			this.GetType (),
			"name", name,
			"loading", loading,
			"shouldBack", shouldBack,
			"is root", isRoot,
			"data", data,
			"previous", (previous == null) ? (null) : (previous.name),
			"next", (next == null) ? (null) : (next.name));
	}
}

public class SceneManager : MonoBehaviour
{
	private static Scene _currentScene = null;

	public static Scene currentScene {
		get {
			return _currentScene;
		}
	}

	/// <summary>
	/// For example, the first Change(MainMenu) gives Splash &lt;-&gt; MainMenu, with MainMenu
	/// current.
	/// </summary>
	public static void Change (Scene nextScene)
	{
		KUIButtonManager.DisableAllButton ();
		if (currentScene == null) {
			_currentScene = new Scene (Names.Splash) { shouldBack = false };
		}
		currentScene.next = nextScene;
		nextScene.previous = currentScene;
		_currentScene = nextScene;

		GameObject sceneManagerObject = new GameObject ();
		sceneManagerObject.AddComponent<SceneManager> ();
	}

	public static void BackToAndGoTo (string nameBack, Scene nextScene)
	{
		// Walks back from the previous scene and stops at the root or at a scene with shouldBack
		// set whose name matches. Scenes without shouldBack are passed over, because both branches
		// step back.
		Scene find = (currentScene == null) ? null : currentScene.previous;
		while (find != null) {
			if (find.isRoot)
				break;
			if (find.shouldBack) {
				if (find.name == nameBack)
					break;
				find = find.previous;
			} else
				find = find.previous;
		}
		// The root can match too. Given Splash <- MainMenu <- Ingame, BackToAndGoTo("MainMenu", X)
		// links MainMenu to X and drops Ingame.
		if (find != null && find.name == nameBack) {
			KUIButtonManager.DisableAllButton ();

			find.next = nextScene;
			nextScene.previous = find;
			_currentScene = nextScene;

			GameObject sceneManagerObject = new GameObject ();
			sceneManagerObject.AddComponent<SceneManager> ();
		}
	}

	public static void Back (string name = null, Hashtable newData = null)
	{
		if (name == null) {
			// On the root, or before any Change, there is no scene to go back to: stay.
			if (currentScene == null || currentScene.previous == null)
				return;
			KUIButtonManager.DisableAllButton ();

			Scene find = currentScene.previous;
			print (find);
			// Ends at the nearest earlier scene that allows going back, or at the root, whose null
			// previous stops the loop.
			while (!find.shouldBack && !find.isRoot) {
				find = find.previous;
				print (find);
			}
			// Clearing next detaches the scenes that were left.
			find.next = null;
			_currentScene = find;
			if (newData != null)
				find.data = newData;

			GameObject sceneManagerObject = new GameObject ();
			sceneManagerObject.AddComponent<SceneManager> ();
		} else {
			Scene find = (currentScene == null) ? null : currentScene.previous;
			while (find != null) {
				if (find.isRoot)
					break;
				if (find.shouldBack) {
					if (find.name == name)
						break;
					find = find.previous;
				} else
					find = find.previous;
			}
			// When no scene matches, nothing changes and the buttons stay enabled.
			if (find != null && find.name == name) {
				KUIButtonManager.DisableAllButton ();

				_currentScene = find;
				find.next = null;
				if (newData != null)
					find.data = newData;

				GameObject sceneManagerObject = new GameObject ();
				sceneManagerObject.AddComponent<SceneManager> ();
			}
		}
	}

	public class Names
	{
		public const string Splash = "SplashScreen";
		public const string Loading = "Loading";
		public const string Ingame = "Ingame_stage";
		public const string MainMenu = "MainMenu";
	}

	private void Start()
	{
		// Restores normal time in case the previous scene paused or slowed it.
		Time.timeScale = 1f;

		StopAllCoroutines();
		StartCoroutine(ChangeScene());
	}

	IEnumerator ChangeScene() {
		Application.LoadLevelAdditive (Names.Loading);
		yield return null;
	}
}
