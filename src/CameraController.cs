using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moves the camera and its orthographic size toward the targets every frame. While
/// UseWorldOffset is set, WorldOffset is added to the target position (room for the map panels).
/// </summary>
public class CameraController : MonoBehaviour
{
	public float MinSize = 2f;
	public float MaxSize = 12f;
	public float Speed = 6f;
	public Vector2 WorldOffset;

	private Vector2 _targetPosition;
	private float _targetSize;
	private Stack<State> _states = new Stack<State>();

	private struct State
	{
		public Vector2 TargetPosition;
		public float TargetSize;
		public bool UseWorldOffset;
	}

	public Camera Camera { get; private set; }

	public Vector2 TargetPosition
	{
		set
		{
			_targetPosition = value;
			Moving = true;
		}
	}

	/// <summary>
	/// Clamped between MinSize and MaxSize, so a huge value zooms out fully. Setting a target counts
	/// as moving until the next frame finds the camera there.
	/// </summary>
	public float TargetSize
	{
		get { return _targetSize; }
		set
		{
			_targetSize = Mathf.Clamp(value, MinSize, MaxSize);
			Moving = true;
		}
	}

	public bool UseWorldOffset { get; set; }

	public bool Moving { get; private set; }

	void Awake()
	{
		Camera = GetComponent<Camera>();
		UseWorldOffset = true;
		_targetPosition = (Vector2)transform.position - WorldOffset;
		TargetSize = Camera.orthographicSize;
	}

	void Update()
	{
		Vector2 goal = GoalPosition();
		Vector2 position = transform.position;
		float size = Camera.orthographicSize;
		float deltaTime = Time.unscaledDeltaTime;

		// The step shrinks with the distance left, but never below a minimum, so the camera eases
		// in and still arrives exactly.
		float distance = (goal - position).magnitude;
		position = Vector2.MoveTowards(position, goal, Mathf.Max(distance * Speed, 1f) * deltaTime);
		float sizeDistance = Mathf.Abs(_targetSize - size);
		size = Mathf.MoveTowards(size, _targetSize, Mathf.Max(sizeDistance * Speed, 0.5f) * deltaTime);

		transform.position = new Vector3(position.x, position.y, transform.position.z);
		Camera.orthographicSize = size;
		Moving = position != goal || size != _targetSize;
	}

	/// <summary>
	/// Saves the targets and offset use, to be restored by PopState.
	/// </summary>
	public void PushState()
	{
		State state;
		state.TargetPosition = _targetPosition;
		state.TargetSize = _targetSize;
		state.UseWorldOffset = UseWorldOffset;
		_states.Push(state);
	}

	/// <summary>
	/// Restores the last pushed state; the coroutine ends when the camera has arrived there.
	/// </summary>
	public Coroutine PopState()
	{
		if (_states.Count > 0)
		{
			State state = _states.Pop();
			_targetPosition = state.TargetPosition;
			TargetSize = state.TargetSize;
			UseWorldOffset = state.UseWorldOffset;
		}
		return StartCoroutine(WaitForArrival());
	}

	/// <summary>
	/// Pans at once by delta (world units), so the map follows the pointer without lag.
	/// </summary>
	public void MoveTarget(Vector2 delta)
	{
		_targetPosition += delta;
		transform.position += (Vector3)delta;
	}

	/// <summary>
	/// Sets the size at once, as a pinch does.
	/// </summary>
	public void SetSize(float size)
	{
		TargetSize = size;
		Camera.orthographicSize = _targetSize;
	}

	private Vector2 GoalPosition()
	{
		if (UseWorldOffset)
		{
			return _targetPosition + WorldOffset;
		}
		return _targetPosition;
	}

	IEnumerator WaitForArrival()
	{
		yield return null;
		while (Moving)
		{
			yield return null;
		}
	}
}
