/*
 * Holds the EventSequence children, keyed by their Type, and runs one at a time. StartEvent
 * activates the matching sequence, subscribes to its SequenceComplete and starts it;
 * OnSequenceComplete unsubscribes, deactivates it and clears Active, which raises ActiveChanged
 * only on a real change.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventView : MonoBehaviour
{
	// public
	public event System.Action<bool> ActiveChanged;

	// gets
	public bool Active
	{ 
		get { return _active; }
		private set
		{
			if (_active != value)
			{
				_active = value;
				if (ActiveChanged != null)
					ActiveChanged (_active);
			}
		}
	}


	// privates
	bool _active = false;

	Dictionary<EventType, EventSequence> _eventSequences = null;

	EventSequence _currentSequence = null;


	void Awake()
	{
		_eventSequences = new Dictionary<EventType, EventSequence>();

		// Passing true includes inactive children; Add throws if two sequences share a Type.
		EventSequence[] sequences = GetComponentsInChildren<EventSequence>(true);

		for(int i=0; i<sequences.Length; i++)
		{
			_eventSequences.Add (sequences [i].Type, sequences [i]);
		}
	}

	void Start()
	{
		foreach(EventSequence sequence in _eventSequences.Values)
		{
			// All sequences start hidden; StartEvent activates one on demand.
			sequence.gameObject.SetActive (false);
		}
	}

	public void StartEvent(EventType type, IActionable source = null)
	{
		if (_currentSequence != null)
			Debug.LogWarning ("_currentSequence != null on StartEvent");

		// Active is set before the lookup, so an unknown type raises ActiveChanged with true and
		// then false.
		Active = true;

		if (_eventSequences.ContainsKey (type))
		{
			_currentSequence = _eventSequences [type];

			// Activating first runs the sequence's OnEnable before StartSequence.
			_currentSequence.gameObject.SetActive (true);

			_currentSequence.SequenceComplete += OnSequenceComplete;

			_currentSequence.StartSequence (source);

		} else 
		{
			Debug.LogWarning ("Sequence for Event Type " + type + " not found.");
			Active = false;
		}
			
	}

	void OnSequenceComplete()
	{
		_currentSequence.SequenceComplete -= OnSequenceComplete;
		_currentSequence.gameObject.SetActive (false);
		_currentSequence = null;

		Active = false;
	}

	public EventSequence GetEvent(EventType type)
	{
		EventSequence sequence = null;

		if (_eventSequences.ContainsKey (type))
			sequence = _eventSequences [type];

		return sequence;
	}

	public EventSequence GetCurrentSequence()
	{
		return _currentSequence;
	}

	public void ForceClose()
	{
		// Ends through the normal close path, so OnSequenceComplete still runs.
		if (_currentSequence != null)
			_currentSequence.EndSequence ();
	}
}
