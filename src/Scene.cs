using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Screen manager: one scene at a time with a history for Back, popups stacked over it (each with
/// a close callback that gets the close result), and named overlays. Each screen is the prefab of
/// its name; its root carries the handler that gets the enter and leave calls.
/// </summary>
public static class Scene
{
	class Popup
	{
		public GameObject root;
		public Action<object> onClose;
	}

	public static bool allowOverLap = true;
	public static float SceneChangeTime = 0.5f;
	public static bool EnableAndroidEscapeEvent = false;

	static GameObject sceneRoot;
	static string sceneName = string.Empty;
	static object sceneParam = null;
	static readonly Dictionary<string, GameObject> scenes = new Dictionary<string, GameObject>();
	static readonly Stack<KeyValuePair<string, object>> history = new Stack<KeyValuePair<string, object>>();
	static readonly List<Popup> popups = new List<Popup>();
	static readonly Dictionary<string, GameObject> overlays = new Dictionary<string, GameObject>();
	static int lockCount = 0;
	static GameObject manager;
	static Camera sceneCamera;
	static Camera popupCamera;

	/// <summary>
	/// Holds the two 2D Toolkit cameras and watches the escape key; made on first use and kept across loads.
	/// </summary>
	class Manager : MonoBehaviour
	{
		void Update()
		{
			if (EnableAndroidEscapeEvent && Input.GetKeyUp(KeyCode.Escape) && !IsLocked)
			{
				GameObject top = popups.Count > 0 ? popups[popups.Count - 1].root : sceneRoot;
				if (top != null)
				{
					top.SendMessage("OnEscape", SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}

	static void Init()
	{
		if (manager != null)
		{
			return;
		}
		scenes.Clear();
		overlays.Clear();
		popups.Clear();
		history.Clear();
		sceneRoot = null;
		sceneName = string.Empty;
		sceneParam = null;
		lockCount = 0;
		manager = new GameObject("Scene", typeof(Manager));
		UnityEngine.Object.DontDestroyOnLoad(manager);
		sceneCamera = new GameObject("SceneCamera", typeof(Camera), typeof(tk2dCamera)).GetComponent<Camera>();
		sceneCamera.tag = "MainCamera";
		sceneCamera.transform.parent = manager.transform;
		popupCamera = new GameObject("PopupCamera", typeof(Camera), typeof(tk2dCamera)).GetComponent<Camera>();
		popupCamera.transform.parent = manager.transform;
	}

	public static Camera SceneCamera
	{
		get { Init(); return sceneCamera; }
	}

	public static Camera PopupCamera
	{
		get { Init(); return popupCamera; }
	}

	static GameObject Load(string name)
	{
		GameObject root = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(name));
		root.name = name;
		return root;
	}

	static T Handler<T>(GameObject root) where T : class
	{
		foreach (MonoBehaviour mb in root.GetComponents<MonoBehaviour>())
		{
			if (mb is T)
			{
				return mb as T;
			}
		}
		return null;
	}

	#region scenes
	public static void ChangeTo(string name)
	{
		ChangeTo(name, null);
	}

	/// <summary>
	/// The current scene is left and kept for Back; the named scene is shown and entered with param.
	/// </summary>
	public static void ChangeTo(string name, object param)
	{
		Init();
		if (sceneRoot != null)
		{
			history.Push(new KeyValuePair<string, object>(sceneName, sceneParam));
		}
		Enter(name, param);
	}

	public static void Back()
	{
		Back(null);
	}

	/// <summary>
	/// Returns to the scene before the current one, entered with param, or without one with what
	/// it was entered with before; with no history nothing happens.
	/// </summary>
	public static void Back(object param)
	{
		if (history.Count == 0)
		{
			return;
		}
		KeyValuePair<string, object> previous = history.Pop();
		Enter(previous.Key, param ?? previous.Value);
	}

	public static void ClearHistory()
	{
		history.Clear();
	}

	static void Enter(string name, object param)
	{
		if (sceneRoot != null)
		{
			Handler<IGameScene>(sceneRoot)?.OnLeaveScene();
			sceneRoot.SetActive(false);
		}
		GameObject root;
		if (!scenes.TryGetValue(name, out root) || root == null)
		{
			root = Load(name);
			scenes[name] = root;
		}
		sceneRoot = root;
		sceneName = name;
		sceneParam = param;
		root.SetActive(true);
		Handler<IHandlerBase>(root)?.DoDataExchange();
		Handler<IGameScene>(root)?.OnEnterScene(param);
	}

	public static GameObject CurrentScene()
	{
		return sceneRoot;
	}

	public static string CurrentSceneName()
	{
		return sceneName;
	}
	#endregion scenes

	#region popups
	public static void ShowPopup(string name)
	{
		ShowPopup(name, null, null);
	}

	public static void ShowPopup(string name, object param)
	{
		ShowPopup(name, param, null);
	}

	/// <summary>
	/// Shows the named popup over the others; onClose gets what ClosePopup is given. Unless
	/// allowOverLap, a popup already showing is not shown twice.
	/// </summary>
	public static void ShowPopup(string name, object param, Action<object> onClose)
	{
		Init();
		if (!allowOverLap && popups.Exists(p => p.root.name == name))
		{
			return;
		}
		var popup = new Popup { root = Load(name), onClose = onClose };
		popups.Add(popup);
		Handler<IHandlerBase>(popup.root)?.DoDataExchange();
		Handler<IPopupWnd>(popup.root)?.OnEnterPopup(param);
	}

	public static void ClosePopup()
	{
		ClosePopup(null);
	}

	/// <summary>
	/// Closes the top popup and hands result to its close callback.
	/// </summary>
	public static void ClosePopup(object result)
	{
		if (popups.Count == 0)
		{
			return;
		}
		Popup popup = popups[popups.Count - 1];
		popups.RemoveAt(popups.Count - 1);
		Handler<IPopupWnd>(popup.root)?.OnLeavePopup();
		UnityEngine.Object.Destroy(popup.root);
		popup.root.SetActive(false);
		if (popup.onClose != null)
		{
			popup.onClose(result);
		}
	}

	/// <summary>
	/// The popups showing, bottom first.
	/// </summary>
	public static List<GameObject> Popups
	{
		get { return popups.ConvertAll(p => p.root); }
	}
	#endregion popups

	#region overlays
	public static void ShowOverlay(string name, object param)
	{
		Init();
		GameObject root;
		if (!overlays.TryGetValue(name, out root) || root == null)
		{
			root = Load(name);
			overlays[name] = root;
		}
		root.SetActive(true);
		Handler<IHandlerBase>(root)?.DoDataExchange();
		Handler<IUIOverlay>(root)?.OnEnterUIOveray(param);
	}

	public static void CloseOverlay(string name)
	{
		GameObject root;
		if (overlays.TryGetValue(name, out root) && root != null && root.activeSelf)
		{
			Handler<IUIOverlay>(root)?.OnLeaveUIOveray();
			root.SetActive(false);
		}
	}

	/// <summary>
	/// The overlays showing.
	/// </summary>
	public static List<GameObject> Overlays
	{
		get { return new List<GameObject>(overlays.Values).FindAll(o => o != null && o.activeSelf); }
	}
	#endregion overlays

	/// <summary>
	/// Calls the method on the showing screen that holds a T: popups first, then overlays, then the
	/// scene.
	/// </summary>
	public static void SendMessage<T>(string methodName, object param = null, SendMessageOptions options = SendMessageOptions.DontRequireReceiver) where T : Component
	{
		var roots = new List<GameObject>(Popups);
		roots.Reverse();
		roots.AddRange(Overlays);
		if (sceneRoot != null)
		{
			roots.Add(sceneRoot);
		}
		foreach (GameObject root in roots)
		{
			T target = root.GetComponentInChildren<T>();
			if (target != null)
			{
				target.SendMessage(methodName, param, options);
				return;
			}
		}
	}

	/// <summary>
	/// The root of the screen (scene, popup or overlay) that holds obj.
	/// </summary>
	public static GameObject FindSceneRoot(GameObject obj)
	{
		return obj.transform.root.gameObject;
	}

	/// <summary>
	/// The camera that draws obj: the popup camera for popups, the scene camera otherwise.
	/// </summary>
	public static Camera FindCameraForObject(GameObject obj)
	{
		GameObject root = FindSceneRoot(obj);
		return popups.Exists(p => p.root == root) ? PopupCamera : SceneCamera;
	}

	/// <summary>
	/// Dims what the camera draws with the colour while enabled.
	/// </summary>
	public static void SetBlur(Camera cam, bool enable, Color color)
	{
		cam.backgroundColor = enable ? color : Color.clear;
	}

	#region lock
	public static void Lock()
	{
		Lock(null);
	}

	/// <summary>
	/// Blocks input, showing the message while locked; each Lock needs its Unlock.
	/// </summary>
	public static void Lock(string message)
	{
		lockCount++;
		LockMessage = message;
	}

	public static void Unlock()
	{
		if (lockCount > 0)
		{
			lockCount--;
		}
	}

	public static bool IsLocked
	{
		get { return lockCount > 0; }
	}

	public static string LockMessage { get; private set; }
	#endregion lock
}
