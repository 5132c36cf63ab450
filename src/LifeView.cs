/*
 * Shows the remaining years as text on an icon. Once ten or fewer years remain and the tracker is
 * not immortal, the icon takes LowLifeTint and bounces.
 */
using UnityEngine;
using UnityEngine.UI;

public class LifeView : DataBinding<LifespanTracker>
{
    private Image _icon;
    private Text _text;

    private Scaler _scaler;

    public Color LowLifeTint = new Color(1f, 0.5f, 0.5f, 1f);

    protected override void Awake()
    {
        base.Awake();

        _icon = GetComponent<Image>();
        _text = GetComponentInChildren<Text>();
        _scaler = GetComponent<Scaler>();
    }

    public override void SetTargetValue(LifespanTracker life)
    {
        if (life != null)
        {
            int remainingLife = life.RemainingLife;
            _text.text = remainingLife.ToString();

            // For example, 11 years left stays white while 10 switches to the low-life look. Stop
            // before Pulse restarts the pulse each update.
            if (life.Immortal || remainingLife > 10)
            {
                _icon.color = Color.white;
                _scaler.Stop();
                _scaler.Pulse();
            }
            else
            {
                _icon.color = LowLifeTint;
                _scaler.Bounce();
            }
        }
        else
        {
            // Only the text is cleared; the icon tint and the scaler keep their last state.
            _text.text = null;
        }
    }
}
