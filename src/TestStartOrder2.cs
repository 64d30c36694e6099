/*
 * Logs both fields in Start, showing whether values assigned right after AddComponent are already
 * set.
 */
using UnityEngine;

public class TestStartOrder2 : MonoBehaviour
{
    public int Property1;
    public string Property2 = "default";

    void Start()
    {
        Debug.LogWarning("Property1 = " + Property1);
        Debug.LogWarning("Property2 = " + Property2);
    }

    void Update()
    {

    }
}
