// Part of the stand-in for the Unity engine: UI dropdown; options is the live list, value is kept in range and a change fires onValueChanged.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public OptionData(string text) { this.text = text; }
            public string text { get; set; }
        }

        public class DropdownEvent : UnityEvent<int> { }

        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
        public Text itemText { get; set; }
        public List<OptionData> options { get; set; } = new List<OptionData>();

        int m_Value;
        public int value
        {
            get => m_Value;
            set
            {
                // like Unity: ignored without options or when unchanged
                if (value == m_Value || options.Count == 0) return;
                m_Value = value < 0 ? 0 : value >= options.Count ? options.Count - 1 : value;
                onValueChanged.Invoke(m_Value);
            }
        }

        public void AddOptions(List<string> options)
        {
            foreach (string s in options) this.options.Add(new OptionData(s));
        }

        public void ClearOptions()
        {
            options.Clear();
            m_Value = 0;
        }
    }
}
