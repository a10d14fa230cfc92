using UnityEngine;

namespace PriveLio {
	//
	// A script of which one runs: Instance is the one in the scene, or a new object carrying it,
	// kept across scene loads. A destroyed instance is found or made again.
	//
	public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour {
		static T instance;

		public static T Instance {
			get {
				if(instance == null) {
					instance = FindObjectOfType<T>();
				}
				if(instance == null) {
					GameObject go = new GameObject(typeof(T).Name);
					DontDestroyOnLoad(go);
					instance = go.AddComponent<T>();
				}
				return instance;
			}
		}
	}
}
