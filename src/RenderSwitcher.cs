using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows or hides a tracked note's content, delaying the first show by startDelay seconds from the
/// first TriggerRenderingOn call.
/// </summary>
public class RenderSwitcher : MonoBehaviour {
    // Options of adding child renderers
    public bool withChildRenderers = false;
    // The time delay in start before turn on target
    public float startDelay;
    // Timer to count time after turn on target renderer
    private float onTimer;
    // Flag about the start delay processing state
    private bool isStarted = false;
    // Image tracker
    public ImageTracker tracker;
    // The object with Renderer
    public Renderer target;
    // The renderers which will be disabled and enabled together with main target
    private List<Renderer> renderers = new List<Renderer>();
    private List<CanvasRenderer> canvasRenderers = new List<CanvasRenderer>();

    /// <summary>
    /// Lists are rebuilt on every enable; without withChildRenderers only the target itself is
    /// switched.
    /// </summary>
    private void OnEnable() {
        // Fails fast so a missing target shows up at enable time rather than as a null reference
        // later.
        if (target == null)
            throw new System.Exception("Target renderer is not assigned at RendererSwitcher for " + gameObject.name);
        if (withChildRenderers)
            renderers = new List<Renderer>(target.gameObject.GetComponentsInChildren<Renderer>());
        if (withChildRenderers)
            canvasRenderers = new List<CanvasRenderer>(target.gameObject.GetComponentsInChildren<CanvasRenderer>());
        // The target is added last; GetComponentsInChildren already includes it, so with children
        // it appears twice, which is harmless because toggling is idempotent.
        renderers.Add(target);
    }

    private void Start() {
        // Content starts hidden until the tracker reports the note.
        TriggerRenderingOff();
    }

    /// <summary>
    /// Renderer.enabled is written only when it changes; canvas elements are hidden through alpha
    /// because CanvasRenderer has no enabled flag.
    /// </summary>
    private void TriggerRendering(bool flag) {
        foreach(Renderer r in renderers) 
            if(r.enabled != flag)
                r.enabled = flag;
        
        foreach (CanvasRenderer cr in canvasRenderers) 
            cr.SetAlpha(flag ? 1f : 0f);
        
    }

    public void TriggerRenderingOn() {
        // In single-bill mode only the most recently tracked name may show, except when exactly
        // three names are tracked; with none tracked this check is skipped.
        if (Orchestrator.Instance.isShowSingleBill && Orchestrator.Instance.GetCurrentNames().Count > 0 && Orchestrator.Instance.GetCurrentNames().Count != 3 && Orchestrator.Instance.GetCurrentNames()[Orchestrator.Instance.GetCurrentNames().Count - 1] != tracker.TrackableName) {
            if (!Orchestrator.Instance.isShowBillsOnMultipleBills)
                TriggerRenderingOff();
            return;
        }
        // The timer starts once and is never reset, so the delay applies only to the first
        // appearance.
        if (!isStarted) {
            onTimer = Time.time;
            isStarted = true;
        }

        if (Time.time - onTimer > startDelay)
            TriggerRendering(true);
        else
            TriggerRenderingOff();
    }

    public void TriggerRenderingOff() {
        TriggerRendering(false);
    }
}
