using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Turns its targets on or off together.
/// </summary>
public class Activator : MonoBehaviour
{
	public List<GameObject> targets = new List<GameObject>();

	public void Activate()
	{
		TurnOn();
	}

	public void TurnOn()
	{
		foreach (GameObject target in targets)
		{
			target.SetActive(true);
		}
	}

	public void TurnOff()
	{
		foreach (GameObject target in targets)
		{
			target.SetActive(false);
		}
	}
}
