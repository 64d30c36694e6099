// Stand-in for TextMesh Pro (TMPro: TMP_Text, TextMeshProUGUI, TMP_InputField): text holders.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        [SerializeField]
        private string m_text = "";

        public string text
        {
            get { return m_text; }
            // Only stores the string; the real TMP_Text also marks its mesh and layout dirty so
            // that the text is rebuilt.
            set { m_text = value; }
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_InputField : Selectable
    {
        [SerializeField]
        private string m_Text = "";

        [SerializeField]
        private int m_CharacterLimit;

        /// <summary>Cut to characterLimit when the limit is above 0.</summary>
        public string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? "";
                m_Text = m_CharacterLimit > 0 && value.Length > m_CharacterLimit ? value.Substring(0, m_CharacterLimit) : value;
            }
        }

        public int characterLimit
        {
            get { return m_CharacterLimit; }
            set
            {
                m_CharacterLimit = value;
                text = m_Text;
            }
        }
    }
}
