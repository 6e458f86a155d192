// Stand-in for TextMesh Pro, com.unity.textmeshpro (world-space text), written for this project; only the members that the project calls.
using UnityEngine;

namespace TMPro
{
    public class TextMeshPro : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
        public RectTransform rectTransform => transform as RectTransform;
    }
}
