/*
 * Makes a renderer flicker on and off for showInterval seconds after the first tracking success,
 * then switches it off. The nested Flicker class splits the 0..1 progress range into randomly
 * sized on and off segments that alternate, and the last on segment is at least finalOnPercentage
 * long. Update samples it each frame with the elapsed time divided by showInterval. A startTime of
 * zero marks the flicker as idle, so Update does nothing until StartFlicker stamps the start time.
 */
using System;

using UnityEngine;

public class MeshFlicker : MonoBehaviour
{
	
	public float showDelay;
	public float showInterval;
	public int flicks;
	public float meshOnPercentage;
	public float finalOnPercentage;
	public Renderer target;

	private float startTime;

	private static readonly float minDelay = 0;
	
	public class Flicker
	{

		private static int minFlicksNumber = 1;
		private static float maxFlickOnPerc = 0.9f;
		private static float maxFinalOnPerc = 0.9f;
		
		private int flicks;
		private float flickOnPercentage;
		private float finalOnPercentage;

		private float[] flickerDistribution;

		private bool isState;
		
		public Flicker(int flicks, float flickOnPercentage, float finalOnPercentage)
		{
			// Requires more than one flick, both percentages below 0.9, and a final share below
			// the flick share; a violation is only logged, and construction continues.
			if (flicks <= minFlicksNumber || flickOnPercentage >= maxFlickOnPerc ||
			    finalOnPercentage >= maxFinalOnPerc || finalOnPercentage >= flickOnPercentage)
			{
				Debug.LogException(new Exception("Flicker can not start with parameters " +
												 flicks + " " + flickOnPercentage + " " + finalOnPercentage));
			}

			this.flicks = flicks;
			this.flickOnPercentage = flickOnPercentage;
			this.finalOnPercentage = finalOnPercentage;

			PrepareDistribution();
		}

		private void PrepareDistribution()
		{
			// 2 × flicks − 1 random gaps are normalised to sum to 1 − finalOnPercentage, then
			// accumulated into 2 × flicks boundaries starting at 0.
			float[] tempDistribution = new float[flicks * 2 - 1];

			float distSum = 0;
			for (int i = 0; i < flicks * 2 - 1; i++)
			{
				float rand = UnityEngine.Random.value;
				tempDistribution[i] = rand;
				distSum += rand;
			}

			for (int i = 0; i < flicks * 2 - 1; i++)
			{
				tempDistribution[i] = (tempDistribution[i] / distSum) * (1 - finalOnPercentage);
			}

			flickerDistribution = new float[flicks * 2];

			float tempSum = 0;
			flickerDistribution[0] = 0;
			for (int i = 0; i < flicks * 2 - 1; i++)
			{
				flickerDistribution[i + 1] = tempSum + tempDistribution[i];
				tempSum += tempDistribution[i];
			}

			// The last boundary is forced to 1, which stretches the final segment by
			// finalOnPercentage. With flicks 2, final 0.2 and gaps 0.3, 0.2, 0.3, the boundaries
			// are 0, 0.3, 0.5, 1, giving on, off, on.
			flickerDistribution[flicks * 2 - 1] = 1;
		}

		public bool GetFlickerState(float progress)
		{
			if (progress > 1 || progress < 0)
			{
				Debug.LogError("Flicker can process only 0 to 1 range");
				return false;
			}

			// Exactly 0 counts as off and exactly 1 as on.
			if (Math.Abs(progress - 0) < float.Epsilon)
			{
				return false;
			}

			if (Math.Abs(progress - 1) < float.Epsilon)
			{
				return true;
			}
			
			for (int i = 0; i < flickerDistribution.Length; i++)
			{
				if (progress > flickerDistribution[i] && progress <= flickerDistribution[i + 1])
				{
					// Even-indexed segments are on, and because the number of segments is odd, the
					// first and last segments are always on.
					return i % 2 == 0;
				}
			}

			Debug.LogError("Flicker encountered error with progress " + progress);
			
			return false;
		}
		
	}

	private Flicker flicker;

	private bool isStarted;
	public void TrackingSuccess()
	{
		// isStarted is never reset, so the flicker runs at most once per component.
		if (isStarted)
		{
			return;
		}

		isStarted = true;
		
		// The mesh stays hidden through the delay until the first on segment enables it.
		target.enabled = false;		

		if (showDelay > minDelay)
		{
			StartCoroutine(CoroutinesFactory.DelayedStartCoroutine(showDelay, StartFlicker));
		}
		else
		{
			StartFlicker();
		}
	}

	private void StartFlicker()
	{
		startTime = Time.time;
		flicker = new Flicker(flicks, meshOnPercentage, finalOnPercentage);
	}

	public void TrackingFailed()
	{
	}

	private void Update()
	{
		if (Math.Abs(startTime - 0) < float.Epsilon)
		{
			return;
		}

		// After showInterval seconds the mesh is hidden and startTime is reset to zero, which puts
		// Update back to idle.
		if (Time.time - startTime > showInterval)
		{
			DisableFlicker();
			return;
		}
		
		var isActive = flicker.GetFlickerState((Time.time - startTime) / showInterval);

		target.enabled = isActive;
	}

	private void DisableFlicker()
	{
		target.enabled = false;
		startTime = 0;
		Debug.Log("Flicker disabled");
	}
}
