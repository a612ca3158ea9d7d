/*
 * Tracks which image targets are currently visible and, once three distinct names are tracked at
 * the same time, plays a shared easter-egg clip through every SALSA controller. While the easter
 * egg runs, tracking changes are ignored until ResetOrchestrator clears the name list and restarts
 * each controller's demo. A UI image turns green on any track success and red once no tracked
 * names remain.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Orchestrator : Singleton<Orchestrator>, ITrackReceivable
{
	private List<string> names = new List<string>();

	public AudioClip clip;
	public AudioSource commonEggSource;
	private bool isEasterEggActivated;

	public AutoStartSalsa[] salsaControllers;

	public float startDelay;

	public List<ImageTracker> trackers;
	private List<string> trackableNames = new List<string>();

	public Image trackingIndicator;

	public bool isShowSingleBill;
	public bool isShowBillsOnMultipleBills;
	public bool isEasterEggDisabled;

	public GameObject restartButton;
	
	// Use this for initialization
	void Start ()
	{
		commonEggSource.clip = clip;
		
		foreach (var tracker in trackers)
		{
			trackableNames.Add(tracker.TrackableName);
		}
	}

	// Update is called once per frame
	void Update ()
	{
		// The count must be exactly 3; the flag makes this fire only once until ResetOrchestrator
		// clears it.
		if (!isEasterEggActivated && names.Count == 3 && !isEasterEggDisabled)
		{
			StartOrchestra();
			isEasterEggActivated = true;
		}
	}

	private void StartOrchestra()
	{
		Debug.Log("StartOrchestra");
		
		// Stops any current playback before the controllers are handed the shared source; playback
		// resumes after startDelay seconds in Sing.
		commonEggSource.Stop();

		if (restartButton != null)
		{
			restartButton.SetActive(true);
		}
		
		foreach (var salsaController in salsaControllers)
		{
			salsaController.ActivateEasterEgg(commonEggSource);			
		}
		
		StartCoroutine(Sing());
	}

	private IEnumerator Sing()
	{
		yield return new WaitForSeconds(startDelay);

		commonEggSource.Play();
	}
	
	public void ResetOrchestrator()
	{
		Debug.Log("ResetOrchestrator");
		
		if (restartButton != null)
		{
			restartButton.SetActive(false);
		}
		
		foreach (var salsaController in salsaControllers)
		{
			salsaController.RestartDemo();
		}
		
		names.Clear();
		isEasterEggActivated = false;
	}

	public void OnTrackSuccess(string name)
	{
		trackingIndicator.color = Color.green;

		// Names are frozen while the easter egg runs, so the indicator can turn green but the list
		// does not change.
		if (isEasterEggActivated)
		{
			return;
		}
		
		// Repeated success calls for one name add it only once.
		if (!names.Contains(name))
		{
			names.Add(name);
		}
	}

	public void OnTrackFailed(string name)
	{
		if (isEasterEggActivated)
		{
			return;
		}
		
		if (names.Contains(name))
		{
			names.Remove(name);
		}
				
		if (names.Count == 0)
		{
			trackingIndicator.color = Color.red;
		}
	}

	public List<string> GetTrackableNames()
	{
		return trackableNames;
	}

	/// <summary>
	/// Returns the live list rather than a copy, so callers see later changes and can modify it.
	/// </summary>
	public List<string> GetCurrentNames()
	{
		return names;
	}
}
