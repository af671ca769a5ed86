/*
 * Creates the Execution object only when none exists, adding InitialExecution and LastExecution
 * while it is inactive so BootstrapName is set before either component awakens.
 */
using UnityEngine;
using Melvezo;

public class FirstAwake : MonoBehaviour
{
	private void Awake()
	{
		GameObject execution = GameObject.Find("Execution");
		if (execution == null)
		{
			execution = new GameObject("Execution");
			execution.SetActive(false);
			InitialExecution initialExecution = execution.AddComponent<InitialExecution>();
			initialExecution.BootstrapName = "MVEditorBootstrap";
			execution.AddComponent<LastExecution>();
			execution.SetActive(true);
		}
	}
}
