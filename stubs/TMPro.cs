// Stand-in for TextMesh Pro: a UI text graphic.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// A text drawn on a canvas.
    /// </summary>
    public class TextMeshProUGUI : Graphic
    {
        [SerializeField] private string _text = "";

        public string text { get => _text; set => _text = value ?? ""; }
    }
}
