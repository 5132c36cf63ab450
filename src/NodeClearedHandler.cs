/*
 * Tracks whether its node is cleared and swaps the node's sprite between a matching pair from
 * InitialSprites and ClearedSprites, using one variation index picked in Initialize and kept in
 * saves. A change of Cleared pulses the node and refreshes the sprite, and NodeCleared fires only
 * on the change to true.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(Node))]
public class NodeClearedHandler : MonoBehaviour
{
	private Node _node;
	public Sprite[] InitialSprites;
	public Sprite[] ClearedSprites;

	private int _variationIndex;

	private bool _initialized = false;

	private bool _cleared = false;
	public bool Cleared
	{
		get
		{
			return _cleared;
		}

		set
		{
			// Assigning the current value does nothing, so the pulse and the event happen once per
			// real change.
			if(_cleared != value)
			{
				_cleared = value;
				_node.Scaler.Pulse();
				RefreshSprite();

				if(_cleared && NodeCleared != null)
				{
					NodeCleared(_node);
				}
			}
		}
	}

	public event Action<Node> NodeCleared;

	void Awake()
	{
		_node = GetComponent<Node>();
	}

	public void Initialize()
	{
		if(InitialSprites != null && ClearedSprites != null && InitialSprites.Length > 0 && ClearedSprites.Length > 0)
		{
			_variationIndex = UnityEngine.Random.Range(0,InitialSprites.Length);
			_initialized = true;
			RefreshSprite();
		}
	}

	void RefreshSprite()
	{
		if(_initialized && _node != null && _node.Renderer != null)
		{
			if(Cleared)
			{
				// Clamping lets the two arrays differ in length: index 3 with two cleared sprites
				// shows ClearedSprites[1].
				_node.Renderer.sprite = ClearedSprites[Mathf.Clamp(_variationIndex,0,ClearedSprites.Length-1)];
			}
			else
			{
				_node.Renderer.sprite = InitialSprites[Mathf.Clamp(_variationIndex,0,InitialSprites.Length-1)];
			}
		}
	}

	public void Save(System.IO.BinaryWriter writer)
	{
		writer.Write((byte)_variationIndex);
		writer.Write(_cleared);
	}

	public void Load(System.IO.BinaryReader reader)
	{
		_variationIndex = reader.ReadByte();
		_cleared = reader.ReadBoolean();
		// As in Initialize, sprites are touched only when both sets are already there.
		_initialized = InitialSprites != null && ClearedSprites != null && InitialSprites.Length > 0 && ClearedSprites.Length > 0;
		RefreshSprite();
	}
}
