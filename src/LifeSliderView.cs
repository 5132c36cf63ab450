/*
 * Shows a lifespan as a slider with an optional status tooltip. When given no tracker, it resets
 * the slider to zero and empties the tooltip.
 */
using UnityEngine;
using UnityEngine.UI;

public class LifeSliderView : DataBinding<LifespanTracker>
{
    private Slider _slider;

    private Tooltip _toolTip;

    protected override void Awake()
    {
        base.Awake();

        _slider = GetComponent<Slider>();
        _toolTip = GetComponent<Tooltip>();
        if (_toolTip != null)
        {
            _toolTip.Text = string.Empty;
        }
    }

    public override void SetTargetValue(LifespanTracker life)
    {
        if (life != null)
        {
            int remainingLife = life.RemainingLife;
            // The bar's full length is the top lifespan reached. For example, 20 years left
            // against a top of 80 fills a quarter of the bar.
            _slider.maxValue = life.TopLifespanReached;
            _slider.value = remainingLife;

            if (_toolTip != null)
            {
                // Assemble the status display
                _toolTip.Text = string.Empty + life.RemainingLife + " Years Left | Age " + life.Age;
                // The generation part is appended only when a GameManager exists, giving text such
                // as "20 Years Left | Age 45" followed by the localized generation string.
                if (GameManager.Instance != null)
                {
					_toolTip.Text += " | " + string.Format(I2.Loc.ScriptLocalization.Get("Generation {0}"), GameManager.Instance.CurrentGeneration);
                }
            }
        }
        else
        {
            _slider.maxValue = 0f;
            _slider.value = 0f;
            if (_toolTip != null)
            {
                _toolTip.Text = string.Empty;
            }
        }
    }
}
