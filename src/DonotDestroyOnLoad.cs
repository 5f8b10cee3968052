/*
 * Keeps the first instance, and one copy of donotDestroyOnLoadGameObject, alive across scene
 * loads; later instances destroy themselves so the copy is not duplicated.
 */
using UnityEngine;

public class DonotDestroyOnLoad : MonoBehaviour
{
    public static DonotDestroyOnLoad instance;

    public GameObject donotDestroyOnLoadGameObject;

    void Awake()
    {
        if (null == instance)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);

            GameObject obj = Instantiate(donotDestroyOnLoadGameObject);
            DontDestroyOnLoad(obj);
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }
}
