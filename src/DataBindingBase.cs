using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Non-generic base of DataBinding&lt;T&gt;, so that bindings of any value type can be found and
/// given a Source together. Listens to the Source's PropertyChanged while it has one.
/// </summary>
public abstract class DataBinding : MonoBehaviour
{
	public string PropertyName;
	public Text CompanionText;
	public Color FlashColor = Color.white;

	private IPropertyChangeNotifier _source;
	private bool _awake;

	public IPropertyChangeNotifier Source
	{
		set
		{
			if (_source != value)
			{
				if (_source != null)
				{
					_source.PropertyChanged -= OnSourcePropertyChanged;
				}
				_source = value;
				if (_source != null)
				{
					_source.PropertyChanged += OnSourcePropertyChanged;
				}
			}
		}
	}

	protected Scaler Scaler { get; private set; }

	protected virtual void Awake()
	{
		Scaler = GetComponent<Scaler>();
		_awake = true;
	}

	private void OnDestroy()
	{
		Source = null;
	}

	/// <summary>
	/// Inactive bindings are included, so panels shown later already follow the source.
	/// </summary>
	public static void SetSourceInChildren(Transform parent, IPropertyChangeNotifier source)
	{
		DataBinding[] bindings = parent.GetComponentsInChildren<DataBinding>(true);
		for (int i = 0; i < bindings.Length; i++)
		{
			bindings[i].Source = source;
		}
	}

	/// <summary>
	/// A Source may be set before the binding is awake (inactive panels); until then the values are
	/// not forwarded, since the binding has not found its parts yet. Views report the values again
	/// when they show.
	/// </summary>
	private void OnSourcePropertyChanged(string propertyName, object value)
	{
		if (_awake)
		{
			Source_PropertyChanged(propertyName, value);
		}
	}

	protected abstract void Source_PropertyChanged(string propertyName, object value);
}
