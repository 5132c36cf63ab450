using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A card of the mating board: its Image shows BackSprite until it is flipped, then the loot's
/// icon, with a stat bonus's value in its Text. Revealing the type shows the icon, dimmed, on the
/// face-down card. At the end of the round a callout of the loot flies from the card to the
/// board's target.
/// </summary>
public class FlipCard : MonoBehaviour
{
	public Sprite BackSprite;
	public Color RevealedColor = new Color(1f, 1f, 1f, 0.5f);
	public float FlipDuration = 0.3f;
	public int RareStrength = 7;
	public int RareLifespan = 10;
	public int RareMoney = 1200;
	public int RareDamage = 2;

	private bool _initialized;
	private Loot _loot;
	private Button _button;
	private Image _image;
	private Text _text;
	private Vector3 _baseScale;
	private bool _flipping;

	public event Action<FlipCard> FlipStarted;
	public event Action<FlipCard> FlipComplete;
	public event Action<FlipCard> CalloutMoveComplete;
	public event Action<FlipCard> RevealTypeStarted;
	public event Action<FlipCard> RevealTypeComplete;

	public Loot Loot
	{
		get { return _loot; }
		set
		{
			_loot = value;
			if (IsFlipped)
			{
				ShowFace();
			}
		}
	}

	/// <summary>
	/// Whether a click on the card's button flips it; OnClicked called from code flips anyway.
	/// </summary>
	public bool Interactable
	{
		set
		{
			Initialize();
			_button.interactable = value;
		}
	}

	public bool IsFlipped { get; private set; }

	void Awake()
	{
		Initialize();
	}

	/// <summary>
	/// Parts are looked up on first use: MatingGame resets its cards in its own OnEnable, before
	/// the cards below it are awake.
	/// </summary>
	private void Initialize()
	{
		if (!_initialized)
		{
			_initialized = true;
			_button = GetComponent<Button>();
			_image = GetComponent<Image>();
			// Without a BackSprite the sprite the card starts with is its back.
			if (BackSprite == null)
			{
				BackSprite = _image.sprite;
			}
			_text = GetComponentInChildren<Text>(true);
			_baseScale = transform.localScale;
		}
	}

	public bool IsLootTrait()
	{
		Equipment equipment = _loot as Equipment;
		return equipment != null && equipment.IsTrait;
	}

	/// <summary>
	/// The large stat cards are rare: each stat has its threshold.
	/// </summary>
	public bool IsLootRare()
	{
		StatBonus bonus = _loot as StatBonus;
		if (bonus == null)
		{
			return false;
		}
		switch (bonus.Type)
		{
			case StatBonusType.Strength:
				return bonus.Value >= RareStrength;
			case StatBonusType.Lifespan:
				return bonus.Value >= RareLifespan;
			case StatBonusType.Money:
				return bonus.Value >= RareMoney;
			case StatBonusType.Damage:
				return bonus.Value >= RareDamage;
			default:
				return false;
		}
	}

	/// <summary>
	/// Turns the card face down and clickable again.
	/// </summary>
	public void Reset()
	{
		Initialize();
		StopAllCoroutines();
		_flipping = false;
		IsFlipped = false;
		transform.localScale = _baseScale;
		ShowBack(false);
		Interactable = true;
	}

	/// <summary>
	/// Wired to the card's button. Flips a face-down card; a card already flipped or flipping is
	/// left alone.
	/// </summary>
	public void OnClicked()
	{
		if (IsFlipped || _flipping)
		{
			return;
		}
		_flipping = true;
		if (FlipStarted != null)
		{
			FlipStarted(this);
		}
		StartCoroutine(DoFlip());
	}

	/// <summary>
	/// Asks for the type to be shown; the listener runs DoRevealType.
	/// </summary>
	public void RevealType()
	{
		if (RevealTypeStarted != null)
		{
			RevealTypeStarted(this);
		}
	}

	public IEnumerator DoRevealType()
	{
		Initialize();
		yield return Turn(() => ShowBack(!IsFlipped));
		if (IsFlipped)
		{
			ShowFace();
		}
		if (RevealTypeComplete != null)
		{
			RevealTypeComplete(this);
		}
	}

	/// <summary>
	/// A callout of the loot grows on the card and flies to the target; CalloutMoveComplete fires
	/// when it has arrived.
	/// </summary>
	public void MoveCalloutTo(Transform target)
	{
		StartCoroutine(DoMoveCallout(target));
	}

	private void ShowBack(bool revealed)
	{
		if (revealed && _loot != null)
		{
			_image.sprite = _loot.CalloutIcon;
			_image.color = RevealedColor;
		}
		else
		{
			_image.sprite = BackSprite;
			_image.color = Color.white;
		}
		if (_text != null)
		{
			_text.text = null;
		}
	}

	private void ShowFace()
	{
		Initialize();
		_image.sprite = _loot != null ? _loot.CalloutIcon : null;
		_image.color = Color.white;
		if (_text != null)
		{
			StatBonus bonus = _loot as StatBonus;
			_text.text = bonus != null ? bonus.Value.ToString() : null;
		}
	}

	/// <summary>
	/// The card narrows to nothing, changes what it shows, and widens again.
	/// </summary>
	private IEnumerator Turn(Action change)
	{
		float half = FlipDuration / 2f;
		float time = 0f;
		while (time < half)
		{
			transform.localScale = new Vector3(_baseScale.x * (1f - time / half), _baseScale.y, _baseScale.z);
			yield return null;
			time += Time.unscaledDeltaTime;
		}
		change();
		time = 0f;
		while (time < half)
		{
			transform.localScale = new Vector3(_baseScale.x * (time / half), _baseScale.y, _baseScale.z);
			yield return null;
			time += Time.unscaledDeltaTime;
		}
		transform.localScale = _baseScale;
	}

	IEnumerator DoFlip()
	{
		yield return Turn(ShowFace);
		_flipping = false;
		IsFlipped = true;
		if (FlipComplete != null)
		{
			FlipComplete(this);
		}
	}

	IEnumerator DoMoveCallout(Transform target)
	{
		Callout callout = GameManager.Instance.HudCalloutHost.Add(_loot);
		yield return callout.GrowUp(transform);
		yield return callout.MoveTo(target, Vector2.zero);
		yield return callout.ShrinkDown(target);
		Destroy(callout.gameObject);
		if (CalloutMoveComplete != null)
		{
			CalloutMoveComplete(this);
		}
	}
}
