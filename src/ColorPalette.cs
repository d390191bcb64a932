/*
 * Asset holding a color scheme, with input colors handed out in rotation.
 */
using UnityEngine;

[CreateAssetMenu]
public class ColorPalette : ScriptableObject
{
    public Color BackgroundColor = Color.black;
    public Color TextColor = Color.white;
    public Color LoadingColor = Color.grey;
    public Color OutputColor = Color.grey;
    public Color OutputColorTranslucent = new Color(.5f, .5f, .5f, .5f);
    public Color AnswerColor = Color.grey;
    public Color[] InputColors = new[] { Color.grey };

    private int inputCycler = 0;

    /// <summary>
    /// Hands out InputColors in order and wraps, so three colors give indices 0, 1, 2, 0; a null or
    /// empty array returns gray without advancing.
    /// </summary>
    public Color GetInputColor()
    {
        if (InputColors == null || InputColors.Length <= 0)
        {
            return Color.gray;
        }

        Color c = InputColors[inputCycler];
        inputCycler = (inputCycler + 1) % InputColors.Length;

        return c;
    }
}
