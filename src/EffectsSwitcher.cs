/*
 * Cycles the effects activator through the switchables list, keeping one entry as the activator's
 * sole target. Each switch turns both activators off, swaps the target, then turns both back on,
 * so the portal restarts together with the new effect.
 */
using System.Collections.Generic;
using UnityEngine;

public class EffectsSwitcher : MonoBehaviour
{
	public Activator effectsActivator;

	public Activator portalActivator;
	
	private GameObject curSwitchable;

	public List<GameObject> switchables;

	private void Start()
	{
		// Start needs a non-empty switchables list; index 0 of an empty list throws.
		curSwitchable = switchables[0];
		effectsActivator.targets.Clear();
		effectsActivator.targets.Add(switchables[0]);
	}

	public void SwitchNext()
	{
		effectsActivator.TurnOff();
		portalActivator.TurnOff();
		
		effectsActivator.targets.Clear();
		// Wraps forward, so index 2 of 3 goes to 0. If the current object is no longer in the
		// list, IndexOf gives -1 and this picks index 0.
		effectsActivator.targets.Add(switchables[(switchables.IndexOf(curSwitchable) + 1) % switchables.Count]);
		curSwitchable = effectsActivator.targets[0];
		
		effectsActivator.TurnOn();
		portalActivator.TurnOn();
	}

	public void SwitchPrev()
	{
		effectsActivator.TurnOff();
		portalActivator.TurnOff();
		
		effectsActivator.targets.Clear();
		// Wraps to the last item before the first, e.g. index 0 of 3 goes to 2.
		effectsActivator.targets.Add(switchables[(switchables.IndexOf(curSwitchable) + switchables.Count - 1) % switchables.Count]);
		curSwitchable = effectsActivator.targets[0];
		
		effectsActivator.TurnOn();
		portalActivator.TurnOn();
	}

	private void Update()
	{
	}
}
