/*
 * Runs a step-by-step tutorial overlay once per scene, keeping a completion flag in QuickSave
 * under a key ending in the active scene's build index, e.g. "IS_TUTORIAL_SHOWN2" for index 2.
 * Start makes sure the flag exists, then either hides every step and the background when it is
 * true, or calls ProgressUI to show the first step. Each ProgressUI call animates the current step
 * out and the next one in, using the field currentUI, which starts at -1 and rises by one per
 * call. Passing the last step sets the flag to true and fades the background out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using CI.QuickSave;

public class TutorialManager : MonoBehaviour {
    // Prefs save value
    private static string APPS_TUTORIAL_PREFS_NAME = "AppTutorialPrefs";
    // Flag to check if tutorial is complete
    private static string TUTORIAL_COMPLETE_FLAG = "IS_TUTORIAL_SHOWN";
    // UIs list
    public List<GameObject> uisToProcess;
    // UIs with animators list
    public List<Animator> uisAnimToProcess;
    // Pointers list
    public List<GameObject> smallAnims;
    // Background
    public Image background;
    // Current animation index
    private int currentUI = -1;

    private void Start () {
        bool isRead;
        // When TryLoad reports failure, a false flag is written, so the Read below always finds a
        // stored value.
        if(!QuickSaveReader.TryLoad<bool>(APPS_TUTORIAL_PREFS_NAME, TUTORIAL_COMPLETE_FLAG + SceneManager.GetActiveScene().buildIndex, out isRead)) {
            QuickSaveWriter writer = QuickSaveWriter.Create(APPS_TUTORIAL_PREFS_NAME);
            writer.Write(TUTORIAL_COMPLETE_FLAG + SceneManager.GetActiveScene().buildIndex, false);
            writer.Commit();
        }

        QuickSaveReader reader = QuickSaveReader.Create(APPS_TUTORIAL_PREFS_NAME);

        // Set flags or disable UI
        if (reader.Read<bool>(TUTORIAL_COMPLETE_FLAG + SceneManager.GetActiveScene().buildIndex)) {
            foreach(GameObject o in uisToProcess) {
                o.SetActive(false);
            }
            background.gameObject.SetActive(false);
        }
        else {
            // With currentUI at -1, the current animator and UI resolve to null and the next index
            // is 0, so this call only brings in the first step.
            ProgressUI();
        }
    }

    // Progress UI
    public void ProgressUI () {
        // Disable some UI and enable other UI
        StartCoroutine(DisableUI(GetIdFromList<Animator>(uisAnimToProcess, currentUI), GetIdFromList<GameObject>(uisToProcess, currentUI), 
        GetIdFromList<GameObject>(smallAnims, currentUI + 1), GetIdFromList<GameObject>(uisToProcess, currentUI + 1)));

        // If end list
        if (currentUI == uisToProcess.Count - 1) {
            // Write to prefs value that tutorial is already shown and disable background
            Debug.Log("ProgressUI end of list");
            // With three steps, the calls happen at currentUI -1, 0, 1 and 2; only the fourth call
            // reaches this point, hiding the last step with no next step to show and marking the
            // tutorial done.
            QuickSaveWriter writer = QuickSaveWriter.Create(APPS_TUTORIAL_PREFS_NAME);
            writer.Write(TUTORIAL_COMPLETE_FLAG + SceneManager.GetActiveScene().buildIndex, true);
            writer.Commit();
            // The background fades over one second, and the delayed call below deactivates it once
            // that second has passed.
            StartCoroutine(CoroutinesFactory.SpriteOutCoroutine(background, 1f, 0, null));
            StartCoroutine(CoroutinesFactory.DelayedStartCoroutine(1f, () => {
                background.gameObject.SetActive(false);
            }));
        }

        // The increment comes after the end check, so the check compares the index of the step
        // being hidden.
        currentUI++;
    }

    // Secure method to get value from list
    T GetIdFromList<T>(List<T> collection, int id) {
        // Out-of-range indexes give default(T), which is null for Animator and GameObject, so
        // DisableUI skips that part of the transition.
        if (id < 0)
            return default(T);
        if (id >= collection.Count)
            return default(T);
        return collection[id];
    }

    /// <summary>
    /// Plays Disappear, waits 0.8 s before swapping the steps, then waits 1 s more before showing
    /// the pointer; smallAnim is taken at the next index, so each pointer belongs to the step being
    /// shown. The parameter currentUI hides the field of the same name.
    /// </summary>
    IEnumerator DisableUI(Animator currentUIAnim, GameObject currentUI, GameObject smallAnim, GameObject nextUI) {
        if(currentUIAnim != null)
            currentUIAnim.Play("Disappear");

        yield return new WaitForSeconds(0.8f);

        if(currentUI != null) 
            currentUI.SetActive(false);

        if(nextUI != null) 
            nextUI.SetActive(true);

        yield return new WaitForSeconds(1f);

        if(smallAnim != null) 
            smallAnim.SetActive(true);
    }
}
