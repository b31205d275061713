// Stand-in for the TextMeshPro plug-in (TMPro.TMP_Dropdown): a dropdown keeping its options and selected index; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Dropdown : Selectable
    {
        [SerializeField] private List<string> m_Options = new List<string>();
        [SerializeField] private int m_Value;

        /// <summary>The selected index, kept within the options.</summary>
        public int value
        {
            get => m_Value;
            set => SetValueWithoutNotify(value);
        }

        public void SetValueWithoutNotify(int input) => m_Value = m_Options.Count == 0 ? 0 : Mathf.Clamp(input, 0, m_Options.Count - 1);

        public void AddOptions(List<string> options)
        {
            m_Options.AddRange(options);
            SetValueWithoutNotify(m_Value);
        }

        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
        }
    }
}
