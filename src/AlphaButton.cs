/*
 * Makes an Image react to clicks only where its sprite's alpha reaches alphaThreshold, and tints
 * it with a colour.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class AlphaButton : MonoBehaviour
{
    private Image image;
    public float alphaThreshold = 0.1f;
    public Color color = Color.grey;

    void Awake()
    {
        // Alpha is zeroed in Awake, so the image is drawn fully transparent whatever alpha the
        // inspector colour has.
        color.a = 0f;
        if (image == null) image = GetComponent<Image>();
    }

    void Start()
    {
        if (image != null)
        {
            image.alphaHitTestMinimumThreshold = alphaThreshold;
            image.color = color;
        }
    }
}
