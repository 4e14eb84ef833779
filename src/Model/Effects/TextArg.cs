using System;

namespace Rendania.Model.Effects
{
    /// <summary>
    /// One description argument taken from the nested element at sourceIndex; type picks what is
    /// read from it.
    /// </summary>
    [Serializable]
    public class TextArg
    {
        public int sourceIndex;
        public TextArgType type;
    }
}
