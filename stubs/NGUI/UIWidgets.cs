// Stand-in for NGUI's widgets and containers: UITexture, UILabel, UIPanel, UIFont and UIGrid.
using UnityEngine;

public class UITexture : MonoBehaviour
{
    public Texture mainTexture;
}

public class UILabel : MonoBehaviour
{
    public string text = "";
}

public class UIPanel : MonoBehaviour
{
}

public class UIFont : MonoBehaviour
{
    public Font dynamicFont;
}

public class UIGrid : MonoBehaviour
{
    public int maxPerLine = 0;
    public float cellWidth = 200f;
    public float cellHeight = 200f;

    // Active children in order, maxPerLine to a row (0: all in one row).
    public void Reposition()
    {
        int index = 0;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (!child.gameObject.activeSelf)
            {
                continue;
            }
            int col = maxPerLine > 0 ? index % maxPerLine : index;
            int row = maxPerLine > 0 ? index / maxPerLine : 0;
            child.localPosition = new Vector3(col * cellWidth, -row * cellHeight, 0f);
            index++;
        }
    }
}
