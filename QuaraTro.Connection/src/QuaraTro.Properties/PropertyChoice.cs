using System;

namespace QuaraTro.Properties
{
    /// <summary>
    /// One value a property may take, with the text the property grid shows for it.
    /// </summary>
    [Serializable]
    public class PropertyChoice
    {
        public PropertyChoice(string text, object value)
        {
            Text = text;
            Value = value;
        }

        public string Text { get; private set; }

        public object Value { get; private set; }

        public override string ToString()
        {
            return Text;
        }
    }
}
