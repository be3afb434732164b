/*
 * Disappear asks the character typewriter on this object to start hiding its text after timeDelay
 * seconds, using Unity's Invoke by method name.
 */
using Febucci.UI.Effects;
using UnityEngine;

public class TypewriterControl : MonoBehaviour
{
    public float timeDelay;
    Febucci.UI.TypewriterByCharacter writer;

    private void Start()
    {
        writer = GetComponent<Febucci.UI.TypewriterByCharacter>();
    }

    public void Disappear()
    {
        writer?.Invoke(nameof(Febucci.UI.TypewriterByCharacter.StartDisappearingText), timeDelay);
    }
}
