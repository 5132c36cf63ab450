/*
 * Displays the player's fame as a number and a tiered icon. It also tracks the highest fame seen
 * in a top-fame box, which pulses when that top is beaten. Awake looks up child UI by fixed names
 * under "Fame" and "Back_Top". The top-fame box is hidden during the tutorial, and the quest pip
 * starts hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class FamePanel : DataBinding<int>
{
    public Sprite[] FameSprites;

    public LootCalloutTarget CalloutTarget { get; private set; }
    public SlidingPanel SlidingPanel { get; private set; }

    private Image _icon;
    private Text _text;

    private GameObject _questPip;
    public bool QuestPipVisible
    {
        get { return _questPip.gameObject.activeSelf; }
        set { _questPip.gameObject.SetActive(value); }
    }

    private Text _topFameText;

    private int _topFame;

    public int TopFame
    {
        get { return _topFame; }
        set
        {
            // The label text is rewritten only when the value actually changes.
            if (_topFame != value)
            {
                _topFame = value;
                _topFameText.text = _topFame.ToString();
            }
        }
    }

    protected override void Awake()
    {
        base.Awake();

        this.SlidingPanel = GetComponent<SlidingPanel>();

        CalloutTarget = GetComponentInChildren<LootCalloutTarget>();

        Transform fameTransform = transform.Find("Fame");
        _icon = fameTransform.Find("Fame_Icon").GetComponent<Image>();
        _text = fameTransform.Find("Back_Inset").Find("Fame_Text").GetComponent<Text>();

        // This writes the field rather than TopFame, so no label text is set yet. Any real fame
        // value then counts as a new top, so the first SetTargetValue fills the label.
        _topFame = int.MinValue;
        Transform topFameTransform = transform.Find("Back_Top");
        _topFameText = topFameTransform.Find("Top Value").GetComponent<Text>();
        // Called only after _topFameText is cached, so its null check passes here.
        SetTopFamePanelVisibility();

        _questPip = GetComponentInChildren<Callout>().gameObject;
        QuestPipVisible = false;
    }

    public void SetTopFamePanelVisibility()
    {
        Transform topFameTransform = transform.Find("Back_Top");

        // Without a GameControl instance, the box keeps whatever active state it already has.
        if (GameControl.Instance)
        {
            if (GameControl.Instance.Tutorial)
            {
                topFameTransform.gameObject.SetActive(false);
            }
            else
            {
                topFameTransform.gameObject.SetActive(true);
                if (_topFameText != null)
                {
                    _topFameText.GetComponent<Fader>().StopColorLerp();
                }
            }
        }
    }

    public override void SetTargetValue(int value)
    {
        // A value equal to or below the current top leaves the top and its pulse alone.
        if (value > TopFame)
        {
            TopFame = value;
            if (_topFameText)
            {
                _topFameText.GetComponent<Scaler>().Pulse();
            }
        }

        _text.text = value.ToString();
        // The tier comes from thresholds. For example, 7500 falls in 5000–9999 and picks sprite 3,
        // and every value of 20000 or more picks sprite 6.
        int spriteIdx = 0;
        if (value < 1000)
        {
            spriteIdx = 0;
        }
        else if (value >= 1000 && value < 3000)
        {
            spriteIdx = 1;
        }
        else if (value >= 3000 && value < 5000)
        {
            spriteIdx = 2;
        }
        else if (value >= 5000 && value < 10000)
        {
            spriteIdx = 3;
        }
        else if (value >= 10000 && value < 15000)
        {
            spriteIdx = 4;
        }
        else if (value >= 15000 && value < 20000)
        {
            spriteIdx = 5;
        }
        else if (value >= 20000 && value < 30000)
        {
            spriteIdx = 6;
        }
        else if (value >= 30000 && value < 40000)
        {
            spriteIdx = 6;
        }
        else if( value >= 40000 )
        {
            spriteIdx = 6;
        }
        // The clamp keeps the index inside FameSprites. With four sprites, a tier-4 value such as
        // 12000 shows the last one, index 3.
        _icon.sprite = FameSprites[Mathf.Clamp(spriteIdx, 0, FameSprites.Length - 1)];
    }
}
