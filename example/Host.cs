/*
 * Drives the scripts from text commands in place of Unity's runtime. Start registers the scene
 * builders, clears what the camera sees, asks for scene 0 and steps three frames so that the start
 * scene and then its currency scene get built. Run then takes one command per line: it sets camera
 * poses, steps frames, sends messages or positions to named objects, broadcasts a pause, or prints
 * the active scene's tree. The paused flag it keeps stops waits from stepping frames until a
 * resume.
 */
using System;
using System.Globalization;
using System.Linq;
using maxstAR;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// Unity's part: starts the app, and carries out the commands of the camera, the touch screen, the
/// clock and the screen.
/// </summary>
public static class Host
{
    private static bool paused;

    public static void Start()
    {
        Scenes.Register();
        paused = false;
        // With no names after it, see gives an empty dictionary, so the camera starts seeing
        // nothing.
        Run("see");
        SceneManager.LoadScene(0);
        // The start scene is built at the end of the first frame; it asks for its currency's scene,
        // which is built at the end of the second and starts in the third.
        Engine.Frame();
        Engine.Frame();
        Engine.Frame();
    }

    public static void Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            // An empty line gives the empty string, which, like any unknown command, falls out of
            // the switch and is reported.
            switch (words.Length == 0 ? "" : words[0])
            {
                case "see":
                    // For see A@1,2,3 B the camera sees A translated by (1, 2, 3) and B at the
                    // origin; a repeated name makes ToDictionary throw ArgumentException, so the
                    // line is reported and seen stays as it was.
                    CameraDevice.GetInstance().seen = words.Skip(1).Select(w => w.Split('@')).ToDictionary(
                        w => w[0], w => Matrix4x4.Translate(w.Length > 1 ? Vector(w[1]) : Vector3.zero));
                    return;
                case "wait":
                    // Seconds become whole frames by rounding seconds divided by Engine.FrameTime;
                    // while paused no frame is stepped, and zero or negative seconds step none.
                    for (int frames = (int)Math.Round(double.Parse(words[1], CultureInfo.InvariantCulture) / Engine.FrameTime); frames > 0 && !paused; frames--)
                    {
                        Engine.Frame();
                    }
                    return;
                case "tap":
                    // The optional fourth word is passed to SendMessage as its argument, null when
                    // absent.
                    Find(words[1]).SendMessage(words[2], words.Length > 3 ? words[3] : null);
                    return;
                case "move":
                    Find(words[1]).transform.position = Vector(words[2]);
                    return;
                case "pause":
                case "resume":
                    paused = words[0] == "pause";
                    foreach (Transform each in SceneManager.GetActiveScene().GetRootGameObjects().SelectMany(o => o.GetComponentsInChildren<Transform>()))
                    {
                        each.gameObject.SendMessage("OnApplicationPause", paused);
                    }
                    return;
                case "show":
                    foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
                    {
                        Show(root.transform, "");
                    }
                    return;
            }
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
        {
        }
        // Reached by every command that did not return: unknown words, missing words, bad numbers,
        // names not found and duplicate see names.
        Console.WriteLine("cannot read: " + line);
    }

    private static GameObject Find(string name)
    {
        GameObject found = GameObject.Find(name);
        if (found == null)
        {
            // A missing name becomes FormatException so that Run's filter catches it and reports
            // the line.
            throw new FormatException();
        }
        return found;
    }

    private static Vector3 Vector(string text)
    {
        // Needs at least three comma-separated numbers in invariant format; extra parts are
        // ignored, and fewer throw IndexOutOfRangeException.
        float[] parts = text.Split(',').Select(p => float.Parse(p, CultureInfo.InvariantCulture)).ToArray();
        return new Vector3(parts[0], parts[1], parts[2]);
    }

    private static void Show(Transform transform, string indent)
    {
        string shown = indent + transform.name + (transform.gameObject.activeSelf ? "" : " (inactive)") + " at " + transform.position;
        foreach (string description in transform.GetComponents<Component>().Select(Describe).Where(d => d != null))
        {
            shown += ", " + description;
        }
        Console.WriteLine(shown);
        for (int i = 0; i < transform.childCount; i++)
        {
            // Each level of children is indented two more spaces.
            Show(transform.GetChild(i), indent + "  ");
        }
    }

    private static string Describe(Component component)
    {
        switch (component)
        {
            // SpriteRenderer derives from Renderer, so it must be matched first; components of no
            // listed type give null and are left out of the line.
            case SpriteRenderer sprite:
                return "sprite " + (sprite.enabled ? "on " : "off ") + sprite.color;
            case Renderer renderer:
                return "renderer " + (renderer.enabled ? "on" : "off");
            case Image image:
                return "image " + image.color;
            case Text text:
                return "text \"" + text.text + "\"";
            case AudioSource audio:
                return "audio " + (audio.isPlaying ? "playing " : "stopped ") + (audio.clip == null ? "" : audio.clip.name);
            case VideoPlayer video:
                return "video " + (video.isPlaying ? "playing" : "stopped");
            case Animator animator:
                return "animator " + animator.state;
            case CanvasRenderer canvas:
                return "alpha " + canvas.GetAlpha().ToString(CultureInfo.InvariantCulture);
            case Camera camera:
                return "camera near plane " + camera.nearClipPlane.ToString(CultureInfo.InvariantCulture);
        }
        return null;
    }
}
