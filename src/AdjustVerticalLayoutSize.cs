/*
 * Each frame this resizes its own RectTransform so the height equals the summed heights of active
 * children plus spacing between them, keeping the current width.
 */
using UnityEngine;
using UnityEngine.UI;

public class AdjustVerticalLayoutSize : MonoBehaviour
{
    public bool allowNoHeight;
    RectTransform rect;
    VerticalLayoutGroup layout;

    // Use this for initialization
    void Start ()
    {
        rect = GetComponent<RectTransform>();
        layout = GetComponent<VerticalLayoutGroup>();
        UpdateSize();
    }
    
    public void UpdateSize()
    {
        float height = 0;
        bool firstChild = true;
        // Runs Start lazily when UpdateSize is called first, so rect and layout are set.
        if (rect == null) Start();
        for (int i = 0; i < rect.childCount; i++)
        {
            Transform child = rect.transform.GetChild(i);
            if (child.gameObject.activeSelf)
            {
                // Spacing goes only between active children: three of height 20 with spacing 5
                // give 70.
                if (!firstChild) height += layout.spacing;
                firstChild = false;
                RectTransform childRect = child.gameObject.GetComponent<RectTransform>();
                height += childRect.rect.height;
            }
        }

        // Unless allowNoHeight is set, a total below 0.1 leaves the size unchanged.
        if (!allowNoHeight && height < 0.1f) return;

        rect.sizeDelta = new Vector2(rect.rect.width, height);
    }

    void Update()
    {
        UpdateSize();
    }
}
