// Stand-in for the NGUI widgets the game uses: labels, inputs, sprites, image buttons, sliders, draggable panels,
// grids, the UI camera's touch id and UIButtonMessage. Nothing is drawn; each keeps its state.
using UnityEngine;

public class UIWidget : MonoBehaviour { }

public class UILabel : UIWidget
{
    public string text = string.Empty;
}

public class UIInput : MonoBehaviour
{
    public string text = string.Empty;
}

public class UISprite : UIWidget
{
    public string spriteName = string.Empty;
}

/// <summary>Shows its normal sprite; hover and pressed are kept for their looks.</summary>
public class UIImageButton : MonoBehaviour
{
    public string normalSprite = string.Empty;
    public string hoverSprite = string.Empty;
    public string pressedSprite = string.Empty;
}

public class UISlider : MonoBehaviour { }

public class UIDraggablePanel : MonoBehaviour { }

public class UIDragPanelContents : MonoBehaviour
{
    public UIDraggablePanel draggablePanel;
}

/// <summary>Lays its children out in rows of maxPerLine, cellWidth apart, rows cellHeight apart downwards.</summary>
public class UIGrid : MonoBehaviour
{
    public float cellWidth = 200;
    public float cellHeight = 200;
    public int maxPerLine = 4;

    public void Reposition()
    {
        int i = 0;
        foreach (Transform child in transform.children)
        {
            child.localPosition = new Vector3(i % maxPerLine * cellWidth, -(i / maxPerLine) * cellHeight, 0);
            i++;
        }
    }
}

public class UICamera : MonoBehaviour
{
    /// <summary>-1 for a left click, -2 for a right click, else the finger.</summary>
    public static int currentTouchID = -1;
}

/// <summary>A click on this object calls functionName on target (this object when none is set).</summary>
public class UIButtonMessage : MonoBehaviour
{
    public GameObject target;
    public string functionName;

    void OnClick()
    {
        (target != null ? target : gameObject).SendMessage(functionName);
    }
}
