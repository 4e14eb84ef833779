/*
 * Writes Application.version into the assigned text at Start. Reset fills in the text reference
 * when the component is reset in the editor.
 */
using TMPro;
using UnityEngine;

namespace Rendania.View.Menu
{
    public class VersionText : MB
    {
        [SerializeField]
        private TMP_Text text;

        private void Start()
        {
            text.text = Application.version;
        }

        private void Reset()
        {
            this.EnsureComponent(text, out text);
        }
    }
}
