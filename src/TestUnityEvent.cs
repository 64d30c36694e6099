/*
 * Invokes the Inspector-configured OnStart event once when the component starts.
 */
using UnityEngine;
using UnityEngine.Events;

public class TestUnityEvent : MonoBehaviour 
{
    public UnityEvent OnStart;

	void Start () 
    {
        OnStart.Invoke();
	}
	

	void Update () 
    {
	
	}
}
