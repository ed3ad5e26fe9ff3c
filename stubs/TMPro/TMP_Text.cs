// Stand-in for the TextMeshPro text components: a Graphic that holds its text (no renderer; draws nothing).
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        public string text = "";
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
