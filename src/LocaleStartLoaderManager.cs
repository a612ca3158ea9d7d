/*
 * On enable, picks a scene from a currency code, preferring the code saved with QuickSave under
 * the app's prefs key and falling back to PreciseLocale.GetCurrencyCode, then loads that scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using CI.QuickSave;


public class LocaleStartLoaderManager : Singleton<LocaleStartLoaderManager> {


    [HideInInspector]
    public static string APPS_CURRENCY_PREFS_NAME = "AppCurrencyPrefs";
    [HideInInspector]
    public static string CURRENT_CURRENCY_NAME = "CURRENT_CURRENCY_NAME";

    [System.Serializable]
    public class LocaleSetup
    {
        public string currencyCode;
        public int sceneCodeToLoad;
    }

    public List<LocaleSetup> currenciesDict;
    public int defaultSceneCode;

    private void OnEnable()
    {
        string currentSelectedCurrency = "";
        if (QuickSaveReader.TryLoad<string>(LocaleStartLoaderManager.APPS_CURRENCY_PREFS_NAME, LocaleStartLoaderManager.CURRENT_CURRENCY_NAME, out currentSelectedCurrency))
        {
            LoadScene(currentSelectedCurrency);
            return;
        }

        LoadScene(PreciseLocale.GetCurrencyCode());
    }

    void LoadScene(string currency)
    {
        var sceneToLoadCode = defaultSceneCode;
        foreach (var item in currenciesDict)
        {
            // The first entry with an exactly equal code wins and later duplicates are ignored; no
            // match leaves defaultSceneCode.
            if (item.currencyCode == currency)
            {
                sceneToLoadCode = item.sceneCodeToLoad;
                break;
            }
        }

        // Loads by build index in single mode, replacing the scenes currently loaded.
        SceneManager.LoadScene(sceneToLoadCode);
    }
}
