/*
 * Lazily provides one instance of T: the cached one, else one found in the scene, else a new
 * object kept across scene loads. Once the application starts quitting, it returns null.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour {
    static T instance;
    static bool applicationIsQuitting = false;

    public static T Instance {
        get {
            if (applicationIsQuitting) {
                return null;
            }
            if (!instance) {
                instance = FindObjectOfType<T>();
            }
            if (!instance) {
                instance = new GameObject(typeof(T).Name).AddComponent<T>();
                DontDestroyOnLoad(instance.gameObject);
            }
            return instance;
        }
    }

    void OnApplicationQuit() {
        applicationIsQuitting = true;
    }
}
