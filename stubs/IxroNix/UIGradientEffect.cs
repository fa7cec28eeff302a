// Stand-in for IxroNix's UIGradientEffect (a two-colour vertical gradient over a UI graphic).
using UnityEngine;

namespace IxroNix
{
    public class UIGradientEffect : MonoBehaviour
    {
        [SerializeField]
        private Color fromColor = Color.white;
        [SerializeField]
        private Color toColor = Color.white;

        public Color FromColor
        {
            get { return fromColor; }
            set { fromColor = value; }
        }

        public Color ToColor
        {
            get { return toColor; }
            set { toColor = value; }
        }
    }
}
