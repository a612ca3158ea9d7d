using UnityEngine;

/// <summary>
/// Gives the one T of the loaded scene; after a scene change the old one is destroyed and the new
/// one is looked up.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
            }
            return instance;
        }
    }
}
