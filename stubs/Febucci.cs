// Small working replacement for the text-animation package's typewriter (a store asset no registry serves),
// written from the scripts' calls: not the package's code. Only what TypewriterControl calls, and the
// namespaces the scripts import.
using System.Collections;
using TMPro;
using UnityEngine;

namespace Febucci.UI
{
    public class TypewriterByCharacter : MonoBehaviour
    {
        public float stepTime = 0.05f;

        // Takes the text of the TMP_Text on this object away one character a step, until it is empty.
        public void StartDisappearingText() => StartCoroutine(Disappear(GetComponent<TMP_Text>()));

        IEnumerator Disappear(TMP_Text label)
        {
            while (label != null && label.text.Length > 0)
            {
                yield return new WaitForSeconds(stepTime);
                label.text = label.text.Substring(0, label.text.Length - 1);
            }
        }
    }
}

namespace Febucci.UI.Core { class Namespace { } }
namespace Febucci.UI.Effects { class Namespace { } }
namespace Febucci.UI.Pro { class Namespace { } }
