using System.Globalization;
using System.Linq;
using CI.QuickSave;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class AppTests : AppTest
{
    [Fact]
    public void EffectsCycleBothWaysAndWrap()
    {
        EffectsSwitcher effects = Find<EffectsSwitcher>("Effects");
        // Starting on Effect1, three nexts wrap from Effect3 back to Effect1 and one prev wraps
        // from Effect1 to Effect3. Exactly one switchable is active after each tap.
        foreach ((string tap, string shown) in new[] { ("SwitchNext", "Effect2"), ("SwitchNext", "Effect3"), ("SwitchNext", "Effect1"), ("SwitchPrev", "Effect3"), ("SwitchPrev", "Effect2") })
        {
            Host.Run("tap Effects " + tap);
            Assert.Equal(new[] { shown }, effects.switchables.Where(e => e.activeSelf).Select(e => e.name));
            // The portal activator's target stays active through every switch.
            Assert.True(effects.portalActivator.targets[0].activeSelf);
        }
    }

    [Fact]
    public void StartLoadsTheSavedCurrencyElseTheDevicesElseTheDefault()
    {
        // The app opens in build index 1, the scene the saved and default currency both map to.
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        // A German device culture with nothing saved loads scene 2.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        Host.Start();
        Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);

        // A saved code overrides the device culture; an unknown saved code falls back to the
        // default scene 1 instead of the culture's scene.
        foreach ((string saved, int scene) in new[] { ("USD", 1), ("XYZ", 1) })
        {
            QuickSaveWriter writer = QuickSaveWriter.Create(LocaleStartLoaderManager.APPS_CURRENCY_PREFS_NAME);
            writer.Write(LocaleStartLoaderManager.CURRENT_CURRENCY_NAME, saved);
            writer.Commit();
            Host.Start();
            Assert.Equal(scene, SceneManager.GetActiveScene().buildIndex);
        }
    }

    [Fact]
    public void SwitchButtonShowsOnceAndATapSavesAndLoadsTheOtherCurrency()
    {
        Animator landscape = Find<SwitchCurrencyScript>("Switch").landscapeSwitchAnimator;
        // The landscape button is hidden until about 2 s in: still hidden at 1.9 s, appearing at
        // 2.1 s, disappearing at 5.1 s and gone by 6.1 s.
        Host.Run("wait 1.9");
        Assert.False(landscape.gameObject.activeSelf);
        Host.Run("wait 0.2");
        Assert.Equal("Appear", landscape.state);
        Host.Run("wait 3");
        Assert.Equal("Disappear", landscape.state);
        Host.Run("wait 1");
        Assert.False(landscape.gameObject.activeSelf);

        Host.Run("tap Switch SwitchCurrency");
        // The scene load takes effect only on the next frame.
        Frames(1);
        Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
        Assert.True(QuickSaveReader.TryLoad(LocaleStartLoaderManager.APPS_CURRENCY_PREFS_NAME, LocaleStartLoaderManager.CURRENT_CURRENCY_NAME, out string saved));
        // Tapping in the USD scene saves EUR and loads scene 2.
        Assert.Equal("EUR", saved);

        // Portrait orientation drives the portrait animator with the same 2 s delay.
        Input.deviceOrientation = DeviceOrientation.Portrait;
        Host.Start();
        Host.Run("wait 2.1");
        Assert.Equal("Appear", Find<SwitchCurrencyScript>("Switch").portraitSwitchAnimator.state);
    }

    [Fact]
    public void TutorialStepsOnTapsAndIsHiddenOnTheNextRunOfThatScene()
    {
        TutorialManager tutorial = Find<TutorialManager>("Tutorial");
        Host.Run("wait 0.9");
        Assert.True(tutorial.uisToProcess[0].activeSelf);
        // Each tap hides the current step and shows the next one within 0.9 s. The last tap also
        // hides the background.
        Host.Run("tap Tutorial ProgressUI");
        Host.Run("wait 0.9");
        Assert.False(tutorial.uisToProcess[0].activeSelf);
        Assert.True(tutorial.uisToProcess[1].activeSelf);
        Host.Run("tap Tutorial ProgressUI");
        Host.Run("wait 1.1");
        Assert.False(tutorial.uisToProcess[1].activeSelf);
        Assert.False(tutorial.background.gameObject.activeSelf);

        // Rerunning the same scene keeps the tutorial hidden.
        Host.Start();
        Assert.False(Find<TutorialManager>("Tutorial").background.gameObject.activeSelf);
        // Scene 2 has not been completed yet, so its tutorial still shows.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        Host.Start();
        Host.Run("wait 0.9");
        Assert.True(Find<TutorialManager>("Tutorial").uisToProcess[0].activeSelf);
    }

    [Fact]
    public void DarkenAndLightenStepTheChosenChannel()
    {
        DarkenSprite darkener = Find<DarkenSprite>("Darkener");
        Host.Run("tap Darkener Darken red");
        // Each step moves the channel by 0.01, shown as a percentage: 1.0 becomes 0.99, shown as
        // "R: 99".
        Assert.Equal(0.99f, darkener.spriteRenderer.color.r, 4);
        Assert.Equal("R: 99", darkener.feedbackR.text);
        Assert.Equal("G: 100", darkener.feedbackG.text);
        Host.Run("tap Darkener Lighten blue");
        // Lighten is not capped at 100.
        Assert.Equal("B: 101", darkener.feedbackB.text);

        Color before = darkener.spriteRenderer.color;
        // An unknown channel name leaves the colour unchanged.
        Host.Run("tap Darkener Darken purple");
        Assert.Equal(before, darkener.spriteRenderer.color);
    }

    [Fact]
    public void AbsTakesEachComponentsAbsoluteValue()
    {
        AssertNear(new Vector3(1, 2, 3), MathHelpers.Abs(new Vector3(-1, 2, -3)));
    }
}
