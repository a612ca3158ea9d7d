/*
 * Briefly shows an animated currency-switch button on start, and switches the stored currency on
 * request. The coroutine waits startDelay, picks the portrait or landscape animator, activates it,
 * plays Appear, plays Disappear after showTime, then deactivates it one second later.
 * SwitchCurrency commits the new currency code to QuickSave before loading the scene linked to
 * that currency.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using CI.QuickSave;

public class SwitchCurrencyScript : MonoBehaviour {
    // Landscape animator
    public Animator landscapeSwitchAnimator;
    // Portrait animator
    public Animator portraitSwitchAnimator;
    // Start to play animation delay
    public float startDelay;
    // Show switcher for
    public float showTime;
    // Localization setup class
    public LocaleStartLoaderManager.LocaleSetup currencyTo;

    private void Start () {
        StartCoroutine(DemonstrateSwitchButton());
    }

    IEnumerator DemonstrateSwitchButton() {
        yield return new WaitForSeconds(startDelay);

        // Only DeviceOrientation.Portrait selects the portrait animator; every other reading,
        // including upside-down, face up or unknown, uses landscape.
        Animator curAnimator = (Input.deviceOrientation == DeviceOrientation.Portrait) ? portraitSwitchAnimator : landscapeSwitchAnimator;

        curAnimator.gameObject.SetActive(true);

        curAnimator.Play("Appear");

        yield return new WaitForSeconds(showTime);

        curAnimator.Play("Disappear");

        // This fixed one-second wait does not follow the length of the Disappear clip.
        yield return new WaitForSeconds(1f);
        curAnimator.gameObject.SetActive(false);
    }

    // Switch currency
    public void SwitchCurrency() {
        // Set new currency to current
        QuickSaveWriter writer = QuickSaveWriter.Create(LocaleStartLoaderManager.APPS_CURRENCY_PREFS_NAME);
        writer.Write(LocaleStartLoaderManager.CURRENT_CURRENCY_NAME, currencyTo.currencyCode);
        // Commit runs before LoadScene, so the chosen currency is already stored when the new
        // scene starts.
        writer.Commit();

        SceneManager.LoadScene(currencyTo.sceneCodeToLoad);
    }
}
