// Stand-in for NGUI (asset-store UI kit, global namespace): NGUITools.AddChild and the widgets'
// size, depth and texture, held for code and the player's tree to read; nothing is drawn.
// NGUI's UICamera sends OnPress/OnClick to the object under the pointer that has a collider of its own:
// the player's click does that (stubs/Player); UIEventListener hands the click on to a delegate.
using UnityEngine;

public static class NGUITools
{
    /// <summary>A copy of the prefab under the parent, on the parent's layer.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate(prefab, parent.transform);
        go.layer = parent.layer;
        return go;
    }
}

public class UIWidget : MonoBehaviour
{
    public int width { get; set; } = 100;
    public int height { get; set; } = 100;
    public int depth { get; set; }
    internal override string State() => $"{width}x{height} depth {depth}";
}

public class UITexture : UIWidget
{
    public Texture mainTexture { get; set; }
    internal override string State() => base.State() + (mainTexture ? $" texture {mainTexture.name} {mainTexture.width}x{mainTexture.height}" : "");
}

/// <summary>Hands the object's NGUI click (OnClick, sent by UICamera) on to onClick.</summary>
public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public VoidDelegate onClick;

    void OnClick()
    {
        if (onClick != null) onClick(gameObject);
    }

    public static UIEventListener Get(GameObject go) => go.GetComponent<UIEventListener>() ?? go.AddComponent<UIEventListener>();
}
