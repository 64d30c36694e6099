/*
 * Loads the Text prefab from Resources, parents it here, and places it at Position.
 */
using UnityEngine;

public class TestRectTransform : MonoBehaviour 
{
    public Vector2 Position;

	void Start ()
    {
        GameObject t = (GameObject)GameObject.Instantiate(Resources.Load("Tests/Prefabs/Text"));
        // Passing false keeps the prefab's local layout values instead of preserving its world
        // position.
        t.transform.SetParent(transform, false);

        RectTransform rt = t.GetComponent<RectTransform>();
        rt.anchoredPosition = Position;
    }

    void Update()
    {
    }
}
