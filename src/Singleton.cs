using UnityEngine;

/// <summary>
/// Instance is the one T in the scene, found on first use, or made on a new GameObject when the
/// scene has none. A destroyed instance is looked up again.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>() ?? new GameObject(typeof(T).Name).AddComponent<T>();
            }
            return _instance;
        }
    }
}
