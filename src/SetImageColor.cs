/*
 * Applies an inspector colour to an Image, using the Image on this GameObject when none is
 * assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetImageColor : MonoBehaviour
{
    public Image image;
    public Color color = Color.grey;

    void Awake()
    {
        if (image == null) image = GetComponent<Image>();
    }

    void Start()
    {
        if (image != null)
        {
            image.color = color;
        }
    }
}
