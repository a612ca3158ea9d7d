/*
 * Drives an AR demo as a fixed sequence of named steps, advancing one step per TrackingSuccess
 * call from either the speech-synthesis queue or the prerecorded queue, chosen by textToSpeech.
 * The isInStep flag acts as the shared lock: steps set it while their animation, speech or delay
 * runs, and coroutines, a sprite fade callback or the talk-status handler clear it. Tracking
 * events that arrive while the lock is held do not advance the sequence. Tracking loss hides the
 * content by pushing the camera's near clip plane far out, and RestartDemo refills both queues
 * from the static originals.
 */
using System.Collections;
using System.Collections.Generic;
using CrazyMinnow.SALSA;
using UnityEngine;
using UnityEngine.Video;

public class DemoFlow : MonoBehaviour
{
	public GameObject franklinObject;
	public RandomEyes2D randomEyes;
	public Salsa2D sals2d;
	public VideoPlayer playerPlane;

	public Activator portalActivator;
	public Activator effectActivator;

	public GameObject repeatButton;

	public bool textToSpeech;

	public Camera arCamera;

	/// <summary>
	/// The static originals are never dequeued; the instance queues below are copies of them, which
	/// lets RestartDemo rebuild the sequence.
	/// </summary>
	private static readonly Queue<string> stepIdsSynthOrig = new Queue<string>(new [] {"FirstStep",
		"FranklinSpeech1", "FranklinSpeech2", "FranklinSpeech3", "FranklinHide",
		"PortalOpen", "StartVideo", "FinishDemo"});

	private static readonly Queue<string> stepIdsPrerecordedOrig = new Queue<string>(new []
	{
		"FirstStep", "FranklinSpeech", "FranklinHide", "PortalOpen", "StartVideo", "FinishDemo"
	});

	private Queue<string> stepIdsSynth = new Queue<string>(stepIdsSynthOrig);
	private Queue<string> stepIdsPrerecorded = new Queue<string>(stepIdsPrerecordedOrig);
	
	private string curStep;

	/// <summary>
	/// Overwritten in Start with the camera's configured value, so 0.01 only applies before Start
	/// has run.
	/// </summary>
	private static float nearClipPlaneDefault = 0.01f;
	/// <summary>
	/// A near plane this far out culls everything closer than 4000 units, which is how tracking
	/// loss hides the scene.
	/// </summary>
	private static float nearClipPlaneOverride = 4000f;

	private bool isTrackingAvailable;
	private bool isInStep;

	private void Start()
	{
		nearClipPlaneDefault = arCamera.nearClipPlane;
	}

	public void TrackingSuccess()
	{
		// Restores the near plane that TrackingFailed pushed out; the epsilon check skips the
		// assignment when it is already at the default.
		if (Mathf.Abs(arCamera.nearClipPlane - nearClipPlaneDefault) > float.Epsilon)
		{
			arCamera.nearClipPlane = nearClipPlaneDefault;
		}
		
		// Nothing advances while a step still holds the lock or either queue is empty. With
		// textToSpeech false only the prerecorded queue drains, so after its six steps further
		// tracking does nothing until RestartDemo.
		if (isInStep || stepIdsSynth.Count == 0 || stepIdsPrerecorded.Count == 0)
		{
			return;
		}

		string id = textToSpeech ? stepIdsSynth.Dequeue() : stepIdsPrerecorded.Dequeue();
		SwitchStep(id);
	}

	 public void TrackingFailed()
	{
		 if (Mathf.Abs(arCamera.nearClipPlane - nearClipPlaneOverride) < float.Epsilon)
		 {
			 return;
		 }
		 
		 arCamera.nearClipPlane = nearClipPlaneOverride;
	}

	/// <summary>
	/// Clears the step lock when talking stops, which is the only shown way the speech steps
	/// release the lock they take.
	/// </summary>
	private void Salsa_OnTalkStatusChanged(SalsaStatus status)
	{
		var message = "DemoFlow Salsa_OnTalkStatusChanged: instance(" + status.instance.GetType() + "), " +
		              "talkerName(" + status.talkerName + ")," +
		              (status.isTalking ? "started" : "finished") + " saying " + status.clipName;

		Debug.Log(message);

		if (!status.isTalking)
		{
			isInStep = false;
		}
	}

	private void SwitchStep(string stepId)
	{
		// curStep is recorded even when the lock check below stops the step from starting.
		curStep = stepId;

		if (isInStep)
		{
			return;
		}
		
		switch (stepId)
		{
			case "FirstStep":
				StartCoroutine(FirstStep());
				break;
			// The synthesized speech steps only take the lock here and start no playback
			// themselves, so they end only when the talk-status handler reports that speech
			// finished.
			case "FranklinSpeech1":
			case "FranklinSpeech2":
			case "FranklinSpeech3":	
				isInStep = true;
				break;
			case "FranklinSpeech":
				isInStep = true;
				sals2d.Play();
				break;
			case "FranklinHide":
				HideFranklin();
				break;
			case "PortalOpen":
				StartCoroutine(PortalOpen());
				break;
			// StartVideo takes no lock, so the next tracking success moves straight on to
			// FinishDemo.
			case "StartVideo":
				StartVideo();
				break;
			case "FinishDemo":
				StartCoroutine(FinishDemo());
				break;
		}
	}

	public void RestartDemo()
	{
		repeatButton.SetActive(false);
		
		stepIdsSynth = new Queue<string>(stepIdsSynthOrig);
		stepIdsPrerecorded = new Queue<string>(stepIdsPrerecordedOrig);
	}

	private IEnumerator FinishDemo()
	{
		// This step never takes the lock, and it is the last in both queues, so the wait only
		// delays the repeat button.
		yield return new WaitForSeconds(93);

		repeatButton.SetActive(true);

		isInStep = false;
	}

	private IEnumerator FirstStep()
	{
		isInStep = true;
		
		// The lock is held for the whole 4 s: 2 s before Franklin appears and 2 s while the
		// sprites fade in. Eye sprites start 0.5 s later, so they finish fading about 0.5 s after
		// the lock is released.
		yield return new WaitForSeconds(2);
		
		franklinObject.SetActive(true);
		var spriteRenderers = franklinObject.GetComponentsInChildren<SpriteRenderer>();
		foreach (var spriteRenderer in spriteRenderers)
		{
			StartCoroutine(SpriteInCoroutine(spriteRenderer, 2));
		}

		yield return new WaitForSeconds(2);

		isInStep = false;
	}

	private void HideFranklin()
	{
		isInStep = true;
		
		var spriteRenderers = franklinObject.GetComponentsInChildren<SpriteRenderer>();
		foreach (var spriteRenderer in spriteRenderers)
		{
			// Every renderer gets the same callback, so the first fade to finish releases the
			// lock. Eyes fade at once and finish after 1 s plus the 0.5 s end delay; other sprites
			// finish 0.5 s later.
			StartCoroutine(SpriteOutCoroutine(spriteRenderer, 1, 0.5f, StepCompleteCallback));
		}
	}

	private void StepCompleteCallback()
	{
		isInStep = false;
	}

	private static IEnumerator SpriteInCoroutine(SpriteRenderer renderer, float duration)
	{
		var color = renderer.color;
		// Alpha is zeroed before any wait, so the delayed eye sprites stay invisible until their
		// fade begins.
		color.a = 0;
		renderer.color = color;

		if (renderer.gameObject.name == "EyeL" || renderer.gameObject.name == "EyeR")
		{
			yield return new WaitForSeconds(0.5f);
		}
		
		var start = Time.time;

		while (Time.time <= start + duration)
		{
			color = renderer.color;
			// Alpha rises linearly with elapsed time: for example, 0.5 s into a 2 s fade gives
			// 0.25.
			color.a = Mathf.Clamp01((Time.time - start) / duration);
			renderer.color = color;
			
			yield return new WaitForEndOfFrame();
		}
	}

	private static IEnumerator SpriteOutCoroutine(SpriteRenderer renderer, float duration, float endDelay, 
		System.Action callback)
	{
		// This is the reverse of the fade-in check: here the eyes fade first and the other sprites
		// wait 0.5 s.
		if (renderer.gameObject.name != "EyeL" && renderer.gameObject.name != "EyeR")
		{
			yield return new WaitForSeconds(0.5f);
		}
		
		var start = Time.time;

		while (Time.time <= start + duration)
		{
			var color = renderer.color;
			color.a = 1 - Mathf.Clamp01((Time.time - start) / duration);
			renderer.color = color;
			
			yield return new WaitForEndOfFrame();
		}

		yield return new WaitForSeconds(endDelay);
		// Runs once per renderer, after that renderer's fade and end delay.
		callback();
	}

	private void StartVideo()
	{
		playerPlane.Play();
	}

	private IEnumerator PortalOpen()
	{
		isInStep = true;
		
		// Stop rewinds the player and Prepare loads it ahead of the StartVideo step that follows.
		playerPlane.Stop();
		playerPlane.Prepare();
		
		effectActivator.Activate();
		portalActivator.Activate();
		
		
		yield return new WaitForSeconds(2f);
		
		isInStep = false;
	}
}
