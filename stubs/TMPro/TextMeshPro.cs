// Stand-in for TextMesh Pro (namespace TMPro): TMP_Text and the world-space TextMeshPro component,
// keeping text, vertex colour (color, from Graphic) and face colour. Nothing is drawn.
// Unity's faceColor is a Color32; Color is used here (the game assigns it from a Color and reads
// it into a Color).
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        [SerializeField]
        private string m_text = string.Empty;

        [SerializeField]
        private Color m_faceColor = Color.white;

        public virtual string text
        {
            get
            {
                return m_text;
            }
            set
            {
                m_text = value ?? string.Empty;
            }
        }

        public Color faceColor
        {
            get
            {
                return m_faceColor;
            }
            set
            {
                m_faceColor = value;
            }
        }
    }

    public class TextMeshPro : TMP_Text
    {
    }
}
