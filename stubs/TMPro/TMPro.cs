/*
 * Stand-in for the engine's text package: a text label and a text input field. The focused input
 * field takes the typed characters while its object is active.
 */
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : MonoBehaviour
    {
        public string text = "";
    }

    public class TMP_InputField : MonoBehaviour
    {
        public string text = "";
        static TMP_InputField focused;

        public void Select()
        {
            focused = this;
        }

        public void ActivateInputField()
        {
            focused = this;
        }

        internal static void Type(char c)
        {
            if (focused == null || !focused.gameObject.activeInHierarchy)
            {
                return;
            }
            if (c == '\b')
            {
                if (focused.text.Length > 0)
                {
                    focused.text = focused.text.Substring(0, focused.text.Length - 1);
                }
            }
            else if (!char.IsControl(c))
            {
                focused.text += c;
            }
        }
    }
}
