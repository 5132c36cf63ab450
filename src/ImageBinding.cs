/*
 * Binds a Sprite to the Image on the same object. RequireComponent ensures that the Image exists,
 * and a null sprite clears it.
 */
using UnityEngine;
using UnityEngine.UI;

[DisallowMultipleComponent]
[RequireComponent(typeof(Image))]
public class ImageBinding : DataBinding<Sprite>
{
    private Image _imageComponent;

    protected override void Awake()
    {
        base.Awake();
        _imageComponent = GetComponent<Image>();
    }

    public override void SetTargetValue(Sprite sprite)
    {
        _imageComponent.sprite = sprite;
    }
}
