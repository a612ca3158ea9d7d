/*
 * Hides the object's child renderers until its image target is tracked, then shows them and starts
 * Salsa2D lip-synced speech after an optional delay plus a fixed two-second wait. TrackingSuccess
 * and TrackingFailed share isStarted, isTrackingFailed and failedCounter: a run of failures while
 * talking pauses speech, and the next accepted success resumes it. RestartDemo restores the clip
 * captured in Start and the child AudioSource, then marks the state as failed so the next success
 * calls Play. ActivateEasterEgg redirects Salsa to another source and disables the component, so
 * the tracking callbacks return early until RestartDemo enables it again.
 */
using UnityEngine;
using System.Collections;
using CrazyMinnow.SALSA;


public class AutoStartSalsa : MonoBehaviour
{
    public Salsa2D salsa;
    public SpriteRenderer[] baseSprites; 
    public SpriteRenderer secondarySprite;

    public float startDelay;
    public GameObject restartButton;

    private bool isStarted = false;
    private bool isTrackingFailed = false;
    private int failedCounter = 0;
    /// <summary>
    /// Captured in Start so RestartDemo can put the original clip back after ActivateEasterEgg has
    /// switched sources.
    /// </summary>
    private AudioClip currentClip;

    public ImageTracker tracker;

    void Start()
    {
        TriggerMeshes(false);
        if (restartButton != null)
        {
            restartButton.SetActive(false);
        }
        currentClip = salsa.audioClip;
    }

    public void TrackingSuccess()
    {
        if (enabled == false)
        {
            return;
        }


        // In single-bill mode with a name list whose count is neither 0 nor 3, only the trackable
        // matching the last name counts; for example, with names [A, B], a success for A is routed
        // to TrackingFailed.
        if (Singleton<Orchestrator>.Instance.isShowSingleBill &&
                Singleton<Orchestrator>.Instance.GetCurrentNames().Count > 0 &&
                Singleton<Orchestrator>.Instance.GetCurrentNames().Count != 3 &&
                Singleton<Orchestrator>.Instance.GetCurrentNames()[Singleton<Orchestrator>.Instance.GetCurrentNames().Count - 1] !=tracker.TrackableName)
        {
            TrackingFailed();
            return;
        }
        
        maxstAR.TrackerManager.GetInstance().SetTrackingOption(maxstAR.TrackerManager.TrackingOption.MULTI_TRACKING);
        failedCounter = 0;
        // Set by a pause in TrackingFailed or by RestartDemo, so this is the resume path.
        if (isTrackingFailed == true)
        {
            isTrackingFailed = false;
            salsa.Play();
            
        }
        // isStarted is set to true once and never cleared here, so later successes can only resume
        // speech, not start it again.
        if (salsa.isTalking == true || isStarted == true)
        {
            return;
        }
        isStarted = true;
        if (startDelay > 0)
        {
            StartCoroutine(CoroutinesFactory.DelayedStartCoroutine(startDelay,StartSalsa));
        }
        else
        {
            StartSalsa();
        }
    }

    void TriggerMeshes(bool flag)
    {
        Renderer[] renderers = GetComponentsInChildren<Renderer>();

        foreach (Renderer rend in renderers)
        {
            rend.enabled = flag;
        }
    }

    void StartSalsa()
    {
        foreach (var sprite in baseSprites)
        {
            TriggerMeshes(true);
        }
        
        // Speech starts two seconds after the meshes appear, so with startDelay 1.5 the first Play
        // comes 3.5 seconds after the first success.
        StartCoroutine(StartSpeechDelayed(2.0f));
    }

    void Salsa_OnTalkStatusChanged(SalsaStatus status)
    {
        if (enabled == false)
        {
            return;
        }
        // Status changes before the first start or while paused are ignored, so the restart button
        // stays as it is then.
        if (isTrackingFailed == true || isStarted == false)
        {
            return;
        }
        Debug.Log("Salsa_OnTalkStatusChanged");
        if (restartButton != null)
        {
            restartButton.SetActive(!status.isTalking);
        }
    }

    public void ActivateEasterEgg(AudioSource source)
    {
        
        // Stops the first AudioSource found in the children before Salsa is pointed at the easter
        // egg source.
        GetComponentInChildren<AudioSource>().Stop();
        salsa.audioSrc = source;
        if (restartButton != null)
        {
            restartButton.SetActive(false);
        }
        enabled = false;
       
    }

    public void RestartDemo()
    {
        enabled = true;
        if (salsa.isTalking)
        {
            salsa.Stop();
        }
       
        salsa.audioSrc = GetComponentInChildren<AudioSource>();
        salsa.SetAudioClip(currentClip);
        Debug.Log("RestartDemo Clip for " + gameObject.name + " set to "+salsa.audioClip.name);

        if (restartButton != null)
        {
            restartButton.SetActive(false);
        }
        // Forces the resume branch in TrackingSuccess, so the restored clip plays on the next
        // accepted success.
        isTrackingFailed = true;
    }

    public void TrackingFailed()
    {
        if (enabled == false)
        {
            return;
        }
        if (isTrackingFailed == true || isStarted == false)
        {
            return;
        }
        
        // The counter is compared before it is incremented and grows even while not talking, so
        // with successes resetting it to 0 the pause comes on the twelfth consecutive failure, or
        // on the first failure once talking if earlier failures already passed 10.
        if (failedCounter++ > 10 && salsa.isTalking)
        {
            failedCounter = 0;
            isTrackingFailed = true;
            salsa.Pause();

        }      
    }

    IEnumerator StartSpeechDelayed(float delay)
    {
        yield return new WaitForSeconds(delay);

        salsa.Play();
    }

    /// <summary>
    /// Makes both sprites transparent, waits an extra half second for the eye objects, fades the
    /// base sprite in over duration, then sets the secondary sprite fully opaque at once.
    /// </summary>
    private static IEnumerator SpriteInCoroutine(SpriteRenderer rendererBase, SpriteRenderer rendererSecondary,float duration)
    {
        Color startColor = rendererBase.color;
        startColor.a = 0f;
        rendererBase.color = startColor;
        Color startColorSecondary = rendererSecondary.color;
        startColorSecondary.a = 0f;
        rendererSecondary.color = startColorSecondary;

        if (rendererBase.gameObject.name == "EyeL" || rendererBase.gameObject.name == "EyeR")
        {
            yield return new WaitForSeconds(0.5f);
        }

        float start = Time.time;
        while (Time.time <= start + duration)
        {
            Color color = rendererBase.color;
            // Alpha is elapsed time over duration; with duration 2 and 1 second elapsed it is 0.5.
            color.a = Mathf.Clamp01((Time.time - start) / duration);
            rendererBase.color = color;
            yield return new WaitForEndOfFrame();
        }
        Color startColor2 = rendererSecondary.color;
        startColor2.a = 1f;
        rendererSecondary.color = startColor2;


    }

}
