// Plain stand-in for TextMeshPro (TMPro): TMP_Text and TextMeshProUGUI holding their text.
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        public virtual string text { get; set; } = "";
    }

    public class TextMeshProUGUI : TMP_Text { }
}
