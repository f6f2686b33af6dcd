// Stand-in for UnityEngine.CanvasGroup (part of Unity's UI module): the group alpha the game fades.
// Nothing is drawn, so the value is only kept.
namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        [SerializeField]
        private float m_Alpha = 1f;

        public float alpha
        {
            get
            {
                return m_Alpha;
            }
            set
            {
                m_Alpha = Mathf.Clamp01(value);
            }
        }
    }
}
