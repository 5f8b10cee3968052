using UnityEngine;

/// <summary>
/// Builds pooled copies of a prefab: a recycled copy is only hidden, and the caller parents it.
/// </summary>
public class MonoGameObjectBuilder : IObjectBuilder<GameObject>
{
    private GameObject prefab;

    public MonoGameObjectBuilder(GameObject prefab)
    {
        this.prefab = prefab;
    }

    public GameObject BuildItem()
    {
        return Object.Instantiate(prefab);
    }

    public void ResetItem(GameObject item)
    {
        item.SetActive(true);
    }

    public void RecycleItem(GameObject item)
    {
        item.SetActive(false);
    }
}
