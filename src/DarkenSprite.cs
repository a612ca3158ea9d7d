/*
 * Steps a sprite's colour by 0.01 per call on the red, green or blue channel or all three, then
 * rewrites three labels with each channel as a whole percentage. Darken and Lighten differ only in
 * passing -1 or +1 to AdjustChannel.
 */
using CrazyMinnow.SALSA;
using UnityEngine.UI;
using UnityEngine;

public class DarkenSprite : MonoBehaviour {

     public SpriteRenderer spriteRenderer;
    public Text feedbackR;
    public Text feedbackG;
    public Text feedbackB;

    public void Darken(string channel)
    {
        spriteRenderer.color = AdjustChannel(spriteRenderer.color, channel, -1);
        ShowCurrentColorsInfoUI(spriteRenderer.color);
    }

    void ShowCurrentColorsInfoUI(Color color)
    {
        // Each label keeps its first two characters as a prefix and gets the channel value
        // truncated to an integer, so r = 0.579 shows as 57; the label text must be at least two
        // characters long.
        Debug.Log(feedbackR.text.Substring(0, 2) + " " + ((int)(color.r * 100.0f)).ToString());
        feedbackR.text = feedbackR.text.Substring(0, 2) + " " + ((int)(color.r * 100.0f)).ToString();
        feedbackG.text = feedbackG.text.Substring(0, 2) + " " + ((int)(color.g * 100.0f)).ToString();
        feedbackB.text = feedbackB.text.Substring(0, 2) + " " + ((int)(color.b * 100.0f)).ToString();
    }

    Color AdjustChannel(Color color, string channel, int value)
    {
        // A channel name other than these four returns the colour unchanged.
        switch (channel)
        {
            case "all":
                color.r = (color.r + (value * 0.01f));
                color.g = (color.g + (value * 0.01f));
                color.b = (color.b + (value * 0.01f));
                break;
            case "red":
                color.r = (color.r + (value * 0.01f));
                break;
            case "green":
                color.g = (color.g + (value * 0.01f));
                break;
            case "blue":
                color.b = (color.b + (value * 0.01f));
                break;
        }
        return color;
    }

    public void Lighten(string channel)
    {
        spriteRenderer.color = AdjustChannel(spriteRenderer.color, channel, 1);
        ShowCurrentColorsInfoUI(spriteRenderer.color);
    }
}
