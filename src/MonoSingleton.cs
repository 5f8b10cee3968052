using UnityEngine;

/// <summary>
/// One live component per type. GameMaster reaches OnInit and OnStart by BroadcastMessage, so a
/// subclass that hides them rather than overriding is still called.
/// </summary>
public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
    private static T instance;

    public static T Instance
    {
        get
        {
            // Before its Awake has run, or once it is destroyed, the live object is looked up; null
            // when there is none.
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
            }
            return instance;
        }
    }

    protected virtual void Awake()
    {
        instance = (T)this;
    }

    protected virtual void OnInit()
    {
    }

    protected virtual void OnStart()
    {
    }
}
