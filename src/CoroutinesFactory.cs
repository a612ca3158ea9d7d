using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Coroutines shared by the scripts; the caller starts them.
/// </summary>
public static class CoroutinesFactory
{
    public static IEnumerator DelayedStartCoroutine(float delay, System.Action action)
    {
        yield return new WaitForSeconds(delay);

        action();
    }

    /// <summary>
    /// Fades the image out over duration, waits endDelay, then calls the callback if there is one.
    /// </summary>
    public static IEnumerator SpriteOutCoroutine(Image image, float duration, float endDelay, System.Action callback)
    {
        var start = Time.time;

        while (Time.time <= start + duration)
        {
            var color = image.color;
            color.a = 1 - Mathf.Clamp01((Time.time - start) / duration);
            image.color = color;

            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForSeconds(endDelay);
        if (callback != null)
        {
            callback();
        }
    }
}
