// Stand-in for the uCPf colour picker package: the picked colour, and the gradation's colours.
// Nothing is drawn: UpdateColors has no mesh to recolour.
using UnityEngine;

namespace uCPf
{
    public class ColorPicker : MonoBehaviour
    {
        public Color hsv = Color.white;
    }

    public class GradationUI : MonoBehaviour
    {
        public Color[] colors = { Color.white, Color.white, Color.white, Color.white };
        public void UpdateColors() { }
    }
}
