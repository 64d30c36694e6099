using UnityEngine;

public class TestStartOrder : MonoBehaviour 
{
	// Use this for initialization
	void Start ()
    {
        // A component added here gets its own Start later, before its first Update. The two
        // assignments below are therefore in place when it logs, so it should report 5 and "not
        // default".
        TestStartOrder2 tso2 = gameObject.AddComponent<TestStartOrder2>();
        tso2.Property1 = 5;
        tso2.Property2 = "not default";
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}
}
