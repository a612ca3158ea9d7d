/*
 * Builds each scene in code when the scene manager asks for its build index. Register maps 0 to
 * the start scene, and 1 and 2 to the same currency scene built for USD and EUR, each pointing its
 * switcher at the other. The start scene holds only a loader given both currency setups. A
 * currency scene creates the AR camera, tracker manager and orchestrator, and three banknote
 * trackers that each carry a talking portrait with its delayed start, rendering switch and
 * tracking callbacks. It adds a fourth note with the demo, portal and effects, plus the tutorial,
 * currency switch and darkening UI, all made and wired through small helpers.
 */
using System.Collections.Generic;
using CrazyMinnow.SALSA;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// The scenes, wired in code as Unity's inspector would wire them: 0 starts, 1 is USD, 2 is EUR.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Shared setups: the same instances go into the start loader's list and into each currency
    /// scene's currencyTo, and sceneCodeToLoad equals the build index Register gives that scene.
    /// </summary>
    private static readonly LocaleStartLoaderManager.LocaleSetup Usd = new LocaleStartLoaderManager.LocaleSetup { currencyCode = "USD", sceneCodeToLoad = 1 };
    private static readonly LocaleStartLoaderManager.LocaleSetup Eur = new LocaleStartLoaderManager.LocaleSetup { currencyCode = "EUR", sceneCodeToLoad = 2 };

    public static void Register()
    {
        // Builders are keyed by build index and must be in place before the first LoadScene, which
        // is why Host.Start calls Register first.
        UnityEngine.SceneManagement.SceneManager.builders[0] = BuildStart;
        UnityEngine.SceneManagement.SceneManager.builders[1] = () => BuildCurrency(Usd, Eur);
        UnityEngine.SceneManagement.SceneManager.builders[2] = () => BuildCurrency(Eur, Usd);
    }

    private static void BuildStart()
    {
        LocaleStartLoaderManager loader = Make<LocaleStartLoaderManager>("StartLoader");
        loader.currenciesDict = new List<LocaleStartLoaderManager.LocaleSetup> { Usd, Eur };
        // Build index 1 is the USD scene.
        loader.defaultSceneCode = 1;
    }

    private static void BuildCurrency(LocaleStartLoaderManager.LocaleSetup currency, LocaleStartLoaderManager.LocaleSetup other)
    {
        Camera arCamera = Make<Camera>("ARCamera");
        arCamera.gameObject.tag = "Player";
        // The camera's collider has half-size 0.1; with a portal trigger's default 0.5, the two
        // overlap once the camera is within 0.6 of its centre on every axis.
        arCamera.gameObject.AddComponent<Collider>().extent = 0.1f;
        Transform canvas = new GameObject("Canvas").transform;
        ImageTrackerManager manager = Make<ImageTrackerManager>("ARManager");
        Orchestrator orchestrator = Make<Orchestrator>("Orchestrator");
        // Only the orchestrator is given to the tracker manager as a receiver.
        manager.trackReceivers = new List<GameObject> { orchestrator.gameObject };

        // 44100 samples a second for 20 seconds gives the stub clip a length of 20 s.
        orchestrator.clip = Clip("Song", 20);
        orchestrator.commonEggSource = orchestrator.gameObject.AddComponent<AudioSource>();
        orchestrator.startDelay = 1;
        orchestrator.trackers = new List<ImageTracker>();
        // Three slots, filled by the loop at index i - 1 in the same order as trackers.
        orchestrator.salsaControllers = new AutoStartSalsa[3];
        orchestrator.trackingIndicator = Make<Image>("TrackingIndicator", canvas);
        orchestrator.restartButton = Hidden("RestartSong", canvas);
        orchestrator.isShowSingleBill = true;
        for (int i = 1; i <= 3; i++)
        {
            // Notes are named from the currency code and number, USD1 to USD3 in the USD scene.
            ImageTracker note = Note(currency.currencyCode + i);
            Salsa2D salsa = Portrait("Portrait" + i, note.transform, Clip("Speech" + i, 4));
            AutoStartSalsa talk = salsa.gameObject.AddComponent<AutoStartSalsa>();
            talk.salsa = salsa;
            // Portrait makes Face, EyeL and EyeR in that order, so child 0 is Face and child 1 is
            // EyeL.
            talk.baseSprites = new[] { salsa.transform.GetChild(0).GetComponent<SpriteRenderer>() };
            talk.secondarySprite = salsa.transform.GetChild(1).GetComponent<SpriteRenderer>();
            talk.startDelay = 1.5f;
            talk.restartButton = Hidden("Restart" + i, canvas);
            talk.tracker = note;
            RenderSwitcher content = salsa.gameObject.AddComponent<RenderSwitcher>();
            content.tracker = note;
            content.target = talk.baseSprites[0];
            content.startDelay = 1;
            TargetDetectedBroadcaster broadcaster = salsa.gameObject.AddComponent<TargetDetectedBroadcaster>();
            // Event adds listeners in argument order, so on detection the talking script runs
            // before the rendering switch.
            broadcaster.detectedCallback = Event(talk.TrackingSuccess, content.TriggerRenderingOn);
            broadcaster.failedCallback = Event(talk.TrackingFailed, content.TriggerRenderingOff);
            // Only the first note gets the sparkle; its listeners are added after the others, so
            // they run last.
            if (i == 1)
            {
                MeshFlicker flicker = salsa.gameObject.AddComponent<MeshFlicker>();
                flicker.target = Make<Renderer>("Sparkle", note.transform);
                flicker.showDelay = 0.5f;
                flicker.showInterval = 2;
                flicker.flicks = 3;
                flicker.meshOnPercentage = 0.5f;
                flicker.finalOnPercentage = 0.2f;
                broadcaster.detectedCallback.AddListener(flicker.TrackingSuccess);
                broadcaster.failedCallback.AddListener(flicker.TrackingFailed);
            }
            orchestrator.trackers.Add(note);
            orchestrator.salsaControllers[i - 1] = talk;
        }

        // The fourth note, USD4 or EUR4, carries the demo instead of a talking portrait.
        ImageTracker demoNote = Note(currency.currencyCode + 4);
        DemoFlow demo = Make<DemoFlow>("Demo", demoNote.transform);
        Salsa2D demoSalsa = Portrait("Portrait4", demoNote.transform, Clip("Speech4", 3));
        // Replacing the list drops the portrait's own object that Portrait added, so the demo is
        // its only receiver.
        demoSalsa.receivers = new List<GameObject> { demo.gameObject };
        // Starts inactive, unlike the three talking portraits.
        demoSalsa.gameObject.SetActive(false);
        demo.franklinObject = demoSalsa.gameObject;
        demo.randomEyes = demoSalsa.gameObject.AddComponent<RandomEyes2D>();
        demo.sals2d = demoSalsa;
        demo.playerPlane = Make<VideoPlayer>("Video", demoNote.transform);
        demo.repeatButton = Hidden("Repeat", canvas);
        demo.arCamera = arCamera;
        demo.textToSpeech = false;
        TargetDetectedBroadcaster demoBroadcaster = demo.gameObject.AddComponent<TargetDetectedBroadcaster>();
        demoBroadcaster.detectedCallback = Event(demo.TrackingSuccess);
        demoBroadcaster.failedCallback = Event(demo.TrackingFailed);

        PortalHolderController portal = Make<PortalHolderController>("Portal");
        // The portal sits at the scene root and is given the demo note's transform rather than
        // being its child.
        portal.parentTrackable = demoNote.transform;
        portal.starter = manager;
        demo.portalActivator = portal.gameObject.AddComponent<Activator>();
        demo.portalActivator.targets.Add(Hidden("PortalDoor", portal.transform));
        EffectsSwitcher effects = Make<EffectsSwitcher>("Effects", portal.transform);
        demo.effectActivator = effects.gameObject.AddComponent<Activator>();
        effects.effectsActivator = demo.effectActivator;
        effects.portalActivator = demo.portalActivator;
        effects.switchables = new List<GameObject> { Hidden("Effect1", effects.transform), Hidden("Effect2", effects.transform), Hidden("Effect3", effects.transform) };

        Sender portalIn = Make<Sender>("PortalIn");
        Sender portalOut = Make<Sender>("PortalOut");
        // PortalIn is at z 5 and PortalOut at z 100, matching the portal camera's world offset of
        // 100 on z.
        portalIn.transform.position = new Vector3(0, 0, 5);
        portalOut.transform.position = new Vector3(0, 0, 100);
        foreach (Sender sender in new[] { portalIn, portalOut })
        {
            // Turned so that the side facing the AR camera is the front.
            sender.transform.rotation = Quaternion.Euler(-90, 0, 0);
            sender.gameObject.AddComponent<Collider>().isTrigger = true;
            sender.player = arCamera.gameObject;
            // Each sender names the other as its receiver.
            sender.receiver = (sender == portalIn ? portalOut : portalIn).gameObject;
        }
        TextureCameraController portalCamera = Make<TextureCameraController>("PortalCamera");
        portalCamera.gameObject.AddComponent<Camera>();
        portalCamera.cameraWorldOffset = new Vector3(0, 0, 100);
        portalCamera.arCamera = arCamera.transform;
        // The surface mesh starts hidden; the InstantTrackableBehaviour on Surface enables every
        // renderer under it on a track success and disables them on a fail.
        Make<Renderer>("SurfaceMesh", Make<maxstAR.InstantTrackableBehaviour>("Surface").transform).enabled = false;

        TutorialManager tutorial = Make<TutorialManager>("Tutorial");
        tutorial.background = Make<Image>("TutorialBackground", canvas);
        tutorial.uisToProcess = new List<GameObject>();
        tutorial.uisAnimToProcess = new List<Animator>();
        tutorial.smallAnims = new List<GameObject>();
        // Two panels, each inactive with a hidden pointer; the three tutorial lists stay aligned
        // by index.
        for (int i = 1; i <= 2; i++)
        {
            Animator panel = Make<Animator>("Panel" + i, canvas);
            panel.gameObject.SetActive(false);
            tutorial.uisToProcess.Add(panel.gameObject);
            tutorial.uisAnimToProcess.Add(panel);
            tutorial.smallAnims.Add(Hidden("Pointer" + i, panel.transform));
        }

        SwitchCurrencyScript switcher = Make<SwitchCurrencyScript>("Switch");
        switcher.landscapeSwitchAnimator = Make<Animator>("SwitchLandscape", canvas);
        switcher.portraitSwitchAnimator = Make<Animator>("SwitchPortrait", canvas);
        switcher.landscapeSwitchAnimator.gameObject.SetActive(false);
        switcher.portraitSwitchAnimator.gameObject.SetActive(false);
        switcher.startDelay = 2;
        switcher.showTime = 3;
        // Each currency scene's switcher points at the other currency's setup.
        switcher.currencyTo = other;

        DarkenSprite darkener = Make<DarkenSprite>("Darkener");
        darkener.spriteRenderer = Make<SpriteRenderer>("Tinted", darkener.transform);
        darkener.feedbackR = Make<Text>("LabelR", canvas);
        darkener.feedbackG = Make<Text>("LabelG", canvas);
        darkener.feedbackB = Make<Text>("LabelB", canvas);
        // The labels start at 100 for each channel.
        darkener.feedbackR.text = "R: 100";
        darkener.feedbackG.text = "G: 100";
        darkener.feedbackB.text = "B: 100";
    }

    private static ImageTracker Note(string name)
    {
        ImageTracker note = Make<ImageTracker>(name);
        // The same name serves as the trackable name and, with .2dmap, as the tracker data file
        // name, stored under StreamingAssets.
        note.TrackableName = name;
        note.TrackerDataFileName = name + ".2dmap";
        note.StorageType = maxstAR.StorageType.StreamingAssets;
        return note;
    }

    // A portrait: Face, EyeL and EyeR, its speech on an AudioSource, and a Salsa2D that sends to it.
    private static Salsa2D Portrait(string name, Transform note, AudioClip speech)
    {
        Salsa2D salsa = Make<Salsa2D>(name, note);
        foreach (string part in new[] { "Face", "EyeL", "EyeR" })
        {
            Make<SpriteRenderer>(part, salsa.transform);
        }
        salsa.audioSrc = salsa.gameObject.AddComponent<AudioSource>();
        salsa.audioSrc.clip = speech;
        salsa.audioClip = speech;
        // The salsa lists its own object as a receiver; BuildCurrency replaces this list for the
        // demo portrait.
        salsa.receivers.Add(salsa.gameObject);
        return salsa;
    }

    // An object that starts inactive: a button, a pointer, an effect.
    private static GameObject Hidden(string name, Transform parent)
    {
        GameObject button = new GameObject(name);
        button.transform.SetParent(parent);
        button.SetActive(false);
        return button;
    }

    /// <summary>
    /// Creates a GameObject under parent, or at the root when parent is null, and returns the new T
    /// component on it.
    /// </summary>
    private static T Make<T>(string name, Transform parent = null) where T : Component, new()
    {
        GameObject gameObject = new GameObject(name);
        gameObject.transform.SetParent(parent);
        return gameObject.AddComponent<T>();
    }

    private static AudioClip Clip(string name, int seconds)
    {
        // One channel at 44100 Hz, so the clip lasts exactly the given number of seconds.
        return AudioClip.Create(name, seconds * 44100, 1, 44100, false);
    }

    private static UnityEvent Event(params UnityAction[] calls)
    {
        UnityEvent result = new UnityEvent();
        foreach (UnityAction call in calls)
        {
            result.AddListener(call);
        }
        return result;
    }
}
