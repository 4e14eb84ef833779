using Rendania.Model;
using TMPro;

namespace Rendania
{
    public static class TMPExtensions
    {
        /// <summary>
        /// Shows the text in the current language, read at the time of the call.
        /// </summary>
        public static void SetText(this TMP_Text text, LocaText locaText)
        {
            text.text = locaText.Text;
        }
    }
}
