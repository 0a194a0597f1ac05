// Stand-in for TextMesh Pro's TMP_InputField: holds the text; the focused field is where the host types.
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        // Host only: the field that Select or ActivateInputField focused last.
        public static TMP_InputField focused;

        public string text = "";

        public void Select()
        {
            focused = this;
        }

        public void ActivateInputField()
        {
            focused = this;
        }
    }
}
