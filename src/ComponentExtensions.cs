using UnityEngine;
using UnityEngine.UI;

public static class ComponentExtensions
{
    /// <summary>
    /// Changes only the alpha and keeps the tint.
    /// </summary>
    public static void SetAlpha(this Graphic graphic, float alpha)
    {
        Color color = graphic.color;
        color.a = alpha;
        graphic.color = color;
    }
}
