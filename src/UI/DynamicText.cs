/*
 * Fills a {name} placeholder in a UI Text from the text captured at Awake, so each SetParam starts
 * afresh and drops earlier substitutions.
 */
using UnityEngine;

namespace UI
{
    [RequireComponent( typeof( UnityEngine.UI.Text ) )]
    public class DynamicText : MonoBehaviour
    {
        private UnityEngine.UI.Text text;
        private string template;


        private void Awake ()
        {
            text = GetComponent<UnityEngine.UI.Text>();
            template = text.text;
        }

        public void SetParam ( string name, string value )
        {
            text.text = template.Replace( "{" + name + "}", value );
        }
    }
}
