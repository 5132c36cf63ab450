/*
 * Writes each int the binding sets, as its ToString text, into the Text on the same object, which
 * Awake finds once.
 */
using UnityEngine;
using UnityEngine.UI;

[DisallowMultipleComponent]
[RequireComponent(typeof(Text))]
public class TextBinding : DataBinding<int>
{
    private Text _textComponent;

    protected override void Awake()
    {
        base.Awake();
        _textComponent = GetComponent<Text>();
    }

    public override void SetTargetValue(int value)
    {
        _textComponent.text = value.ToString();
    }
}
