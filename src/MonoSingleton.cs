using UnityEngine;

/// <summary>
/// Base of the game's managers. Inst is the live instance in the scene, or one made on a new
/// GameObject that lives for the whole run. Subclasses that override Awake without calling base
/// are still found through FindObjectOfType.
/// </summary>
public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T inst;

    public static T Inst
    {
        get
        {
            if (inst == null)
            {
                inst = FindObjectOfType<T>();
                if (inst == null)
                {
                    var obj = new GameObject(typeof(T).Name);
                    DontDestroyOnLoad(obj);
                    inst = obj.AddComponent<T>();
                }
            }
            return inst;
        }
    }

    public virtual void Awake()
    {
        inst = this as T;
    }
}
