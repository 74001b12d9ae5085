// Stand-in for TextMeshPro's TMP_Text and TextMeshProUGUI (TMPro): the text and font size are stored, nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField]
        private string m_text = string.Empty;

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value; }
        }

        public float fontSize = 36f;
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
