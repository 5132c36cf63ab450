/*
 * Show queues each notice and starts DoShowQueue unless it is already running or the object is
 * inactive; OnEnable starts it for notices still waiting. The coroutine fills the panel from the
 * next notice, waits, hides the panel and repeats until the queue is empty. It then clears
 * _showCoroutine, which marks the idle state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows short notices one after another on its "Toast" panel, each for DisplayTime seconds, or
/// twice as long when it is important.
/// </summary>
public class Toaster : MonoBehaviour
{
	public class ToastInfo
	{
		public string Title;
		public string Message;
		public Sprite Icon;
		public string Detail;
		public bool Important;
	}

	public float DisplayTime = 3f;

	private GameObject _toast;
	private Text _titleText;
	private Text _messageText;
	private Text _detailText;
	private Image _icon;
	private Queue<ToastInfo> _queue = new Queue<ToastInfo>();
	private Coroutine _showCoroutine;

	void Awake()
	{
		// The panel and its Title, Message, Detail and Icon children are looked up by these exact
		// names, and the panel starts hidden.
		_toast = transform.Find("Toast").gameObject;
		_titleText = _toast.transform.Find("Title").GetComponent<Text>();
		_messageText = _toast.transform.Find("Message").GetComponent<Text>();
		_detailText = _toast.transform.Find("Detail").GetComponent<Text>();
		_icon = _toast.transform.Find("Icon").GetComponent<Image>();
		_toast.SetActive(false);
	}

	void OnDisable()
	{
		// Coroutines end with the object; the rest of the queue is shown when it is active again.
		_showCoroutine = null;
		_toast.SetActive(false);
	}

	void OnEnable()
	{
		if (_queue.Count > 0)
		{
			_showCoroutine = StartCoroutine(DoShowQueue());
		}
	}

	public ToastInfo CreateToastInfo(string title, string message, Sprite icon, string detail, bool important)
	{
		ToastInfo toastInfo = new ToastInfo();
		toastInfo.Title = title;
		toastInfo.Message = message;
		toastInfo.Icon = icon;
		toastInfo.Detail = detail;
		toastInfo.Important = important;
		return toastInfo;
	}

	public void Show(string title, string message, Sprite icon, string detail, bool important)
	{
		Show(CreateToastInfo(title, message, icon, detail, important));
	}

	public void Show(ToastInfo toastInfo)
	{
		_queue.Enqueue(toastInfo);
		if (_showCoroutine == null && isActiveAndEnabled)
		{
			_showCoroutine = StartCoroutine(DoShowQueue());
		}
	}

	IEnumerator DoShowQueue()
	{
		while (_queue.Count > 0)
		{
			// A notice is dequeued before it is shown, so one cut short by disabling the object is
			// not shown again.
			ToastInfo toastInfo = _queue.Dequeue();
			_titleText.text = toastInfo.Title;
			_messageText.text = toastInfo.Message;
			_detailText.text = toastInfo.Detail;
			_icon.sprite = toastInfo.Icon;
			_icon.enabled = toastInfo.Icon != null;
			_toast.SetActive(true);

			float displayTime = toastInfo.Important ? DisplayTime * 2f : DisplayTime;
			float time = 0f;
			while (time < displayTime)
			{
				yield return null;
				// Unscaled time keeps notices timing out while Time.timeScale is 0; with
				// DisplayTime 3, an important notice stays 6 seconds.
				time += Time.unscaledDeltaTime;
			}
			_toast.SetActive(false);
		}
		_showCoroutine = null;
	}
}
