using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Message boxes through a static API; the MessageBox component on the UI/MessageBox prefab shows
/// them. Boxes queue and show one at a time. A passive box has no button and stays until Close,
/// or until any other box replaces it. While a box shows, its close callback is subscribed to
/// Closed, and it is removed again when the box closes.
/// </summary>
public class MessageBox : MonoBehaviour
{
	private class BoxInfo
	{
		public string Title;
		public string Message;
		public MessageBoxClosed OnClosed;
		public Sprite Icon;
		public string ButtonText;
		public bool Passive;
		public bool ShowNameInputPanel;
		public Loot[] Traits;
		public MessageBoxOptionSelected OnOptionSelected;
	}

	public Sprite[] Icons;

	private static MessageBox _instance;
	private static Queue<BoxInfo> _queue = new Queue<BoxInfo>();
	private static BoxInfo _lastAdded;
	private static BoxInfo _current;

	private GameObject _panel;
	private GameObject _blocker;
	private Text _titleText;
	private Text _messageText;
	private Image _icon;
	private GameObject _button;
	private Text _buttonText;
	private GameObject _nameInputPanel;
	private InputField _nameInput;
	private GameObject _traitChoicePanel;
	private LootView[] _traitViews;

	public static event MessageBoxClosed Closed;

	/// <summary>
	/// True while a box with a button is showing; passive boxes do not count.
	/// </summary>
	public static bool IsShowing
	{
		get { return _current != null && !_current.Passive; }
	}

	/// <summary>
	/// Applies to the box shown or queued last, e.g. right after Show.
	/// </summary>
	public static bool ShowNameInputPanel
	{
		set
		{
			if (_lastAdded != null)
			{
				_lastAdded.ShowNameInputPanel = value;
				if (_lastAdded == _current && _instance != null)
				{
					_instance.Display(_current);
				}
			}
		}
	}

	void Awake()
	{
		// A root that replaces another in the same frame (the tutorial's end) starts empty: the
		// old instance's OnDestroy comes later and no longer clears
		if (_instance != null && _instance != this)
		{
			_queue.Clear();
			_current = null;
			_lastAdded = null;
			Closed = null;
		}
		_instance = this;
		_panel = transform.Find("Panel").gameObject;
		_blocker = _panel.transform.Find("Blocker").gameObject;
		_titleText = _panel.transform.Find("Title").GetComponent<Text>();
		_messageText = _panel.transform.Find("Message").GetComponent<Text>();
		_icon = _panel.transform.Find("Icon").GetComponent<Image>();
		_button = _panel.transform.Find("OKButton").gameObject;
		_buttonText = _button.GetComponentInChildren<Text>(true);
		_nameInputPanel = _panel.transform.Find("NameInputPanel").gameObject;
		_nameInput = _nameInputPanel.GetComponentInChildren<InputField>(true);
		_traitChoicePanel = _panel.transform.Find("TraitChoicePanel").gameObject;
		_traitViews = _traitChoicePanel.GetComponentsInChildren<LootView>(true);
		_panel.SetActive(false);
		ShowNext();
	}

	void OnDestroy()
	{
		// The boxes belong to the game that is going away.
		if (_instance == this)
		{
			_instance = null;
			_queue.Clear();
			_current = null;
			_lastAdded = null;
			Closed = null;
		}
	}

	public static void Show(string title, string message, MessageBoxClosed onClosed, Sprite icon = null, string buttonText = null)
	{
		BoxInfo box = new BoxInfo();
		box.Title = title;
		box.Message = message;
		box.OnClosed = onClosed;
		box.Icon = icon;
		box.ButtonText = buttonText;
		Add(box);
	}

	public static void Show(string title, string message, Sprite icon = null, string buttonText = null)
	{
		Show(title, message, null, icon, buttonText);
	}

	public static void ShowPassive(string title, string message, Sprite icon = null)
	{
		BoxInfo box = new BoxInfo();
		box.Title = title;
		box.Message = message;
		box.Icon = icon;
		box.Passive = true;
		Add(box);
	}

	/// <summary>
	/// A box that shows a new trait beside the two carried ones, with a button on each carried one
	/// in place of OK. Picking one closes the box and passes its index (0 or 1) to onOptionSelected.
	/// </summary>
	public static void ShowTraitChoice(string title, string message, Equipment trait, Equipment trait1, Equipment trait2, MessageBoxOptionSelected onOptionSelected)
	{
		BoxInfo box = new BoxInfo();
		box.Title = title;
		box.Message = message;
		box.Traits = new Loot[] { trait, trait1, trait2 };
		box.OnOptionSelected = onOptionSelected;
		Add(box);
	}

	/// <summary>
	/// Closes the box showing, raises Closed, then shows the next queued box.
	/// </summary>
	public static void Close()
	{
		if (_current == null)
		{
			return;
		}
		BoxInfo box = _current;
		_current = null;
		if (_instance != null)
		{
			_instance._panel.SetActive(false);
		}

		MessageBoxClosed handler = Closed;
		if (box.OnClosed != null)
		{
			Closed -= box.OnClosed;
		}
		if (handler != null)
		{
			handler();
		}
		ShowNext();
	}

	/// <summary>
	/// The close callback of the name box: a name typed into the input field becomes the player's
	/// name; an empty field keeps the current one. Called directly, it also closes the name box.
	/// </summary>
	public static void CloseAndSetPlayerName()
	{
		if (_instance != null)
		{
			string playerName = _instance._nameInput.text.Trim();
			Player player = GameManager.Instance.Player;
			if (playerName.Length > 0 && player != null)
			{
				player.Name = playerName;
			}
		}
		if (_current != null && _current.ShowNameInputPanel)
		{
			Close();
		}
	}

	public static Sprite GetIcon(IconType type)
	{
		int index = (int)type;
		if (_instance == null || type == IconType.None || index >= _instance.Icons.Length)
		{
			return null;
		}
		return _instance.Icons[index];
	}

	/// <summary>
	/// Wired to the OK button.
	/// </summary>
	public void OnCloseClicked()
	{
		Close();
	}

	/// <summary>
	/// Wired to the buttons of the trait choice.
	/// </summary>
	public void OnOptionClicked(int optionIndex)
	{
		MessageBoxOptionSelected handler = _current.OnOptionSelected;
		Close();
		handler(optionIndex);
	}

	private static void Add(BoxInfo box)
	{
		_lastAdded = box;
		// A passive box only stands until the next box, so it gives way at once.
		if (_current != null && _current.Passive)
		{
			_current = null;
		}
		_queue.Enqueue(box);
		ShowNext();
	}

	private static void ShowNext()
	{
		if (_current != null || _instance == null)
		{
			return;
		}
		if (_queue.Count == 0)
		{
			_instance._panel.SetActive(false);
			return;
		}
		_current = _queue.Dequeue();
		// A passive box with more boxes behind it would be replaced at once, so it is skipped.
		while (_current.Passive && _queue.Count > 0)
		{
			_current = _queue.Dequeue();
		}
		if (_current.OnClosed != null)
		{
			Closed += _current.OnClosed;
		}
		_instance._nameInput.text = string.Empty;
		_instance.Display(_current);
	}

	private void Display(BoxInfo box)
	{
		_titleText.text = box.Title;
		_messageText.text = box.Message;
		_icon.sprite = box.Icon;
		_icon.enabled = box.Icon != null;
		// Only a box with a button blocks the map below it.
		_blocker.SetActive(!box.Passive);
		_button.SetActive(!box.Passive && box.Traits == null);
		_buttonText.text = box.ButtonText != null ? box.ButtonText : I2.Loc.ScriptLocalization.Get("OK");
		_nameInputPanel.SetActive(box.ShowNameInputPanel);
		if (box.ShowNameInputPanel)
		{
			_nameInput.ActivateInputField();
		}
		_traitChoicePanel.SetActive(box.Traits != null);
		_panel.SetActive(true);
		// The trait views wake when the panel shows, so they are given their traits after.
		for (int i = 0; box.Traits != null && i < _traitViews.Length; i++)
		{
			_traitViews[i].SetTargetValue(box.Traits[i]);
		}
	}
}
