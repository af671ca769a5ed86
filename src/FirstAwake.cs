using UnityEngine;
using Melvezo;

public class FirstAwake : MonoBehaviour
{
	private void Awake()
	{
		// Creates the bootstrap object only if none is already in the scene, so repeated loads
		// don't duplicate it.
		GameObject gameObject = GameObject.Find("Execution");
		if (gameObject == null)
		{
			gameObject = new GameObject("Execution");
			// Kept inactive until BootstrapName is set, so the component's Awake sees the name.
			gameObject.SetActive(false);
			InitialExecution initialExecution = gameObject.AddComponent<InitialExecution>();
			initialExecution.BootstrapName = "MVEditorBootstrap";
			gameObject.AddComponent<LastExecution>();
			gameObject.SetActive(true);
		}
	}
}
