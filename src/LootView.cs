/*
 * Shows a Loot item as an icon with a localized name-and-description tooltip, and shows a number
 * for stat bonuses.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class LootView : DataBinding<Loot>
{
    public Image IconImage;
    private Text _text;
    private Shadow _textShadow;

    private Tooltip _tooltip;

    protected override void Awake()
    {
        base.Awake();

        // Falls back to the Image on this object when none was assigned in the Inspector.
        if (IconImage == null)
        {
            IconImage = GetComponent<Image>();
        }
        _text = GetComponentInChildren<Text>();
        if (_text != null)
        {
            _textShadow = _text.GetComponent<Shadow>();
        }
        _tooltip = GetComponent<Tooltip>();
    }

    public override void SetTargetValue(Loot loot)
    {
        Sprite icon = null;
        string tooltip = null;

        if (loot != null)
        {
            icon = loot.CalloutIcon;

            tooltip = "<color=yellow>" + ScriptLocalization.Get(loot.NameKey) + "</color>: " + ScriptLocalization.Get(loot.DescriptionKey);
        }

        IconImage.sprite = icon;
        // The Image is disabled whenever no sprite is set, which includes null loot.
        IconImage.enabled = IconImage.sprite != null;

        if (_tooltip != null)
        {
            _tooltip.Text = tooltip;
        }

        StatBonus sb = loot as StatBonus;
        if (sb != null)
        {
            _text.text = sb.Value.ToString();
            // Lifespan bonuses draw their value in a fixed dark color with the shadow off. Every
            // other bonus type is white with its shadow on.
            if (sb.Type == StatBonusType.Lifespan)
            {
                _text.color = new Color(115f / 255f, 46f / 255f, 13f / 255f);
                if (_textShadow != null)
                    _textShadow.enabled = false;
            }
            else
            {
                _text.color = Color.white;
                if (_textShadow != null)
                    _textShadow.enabled = true;
            }
        }
        else if (_text != null)
        {
            _text.text = null;
        }
    }
}
