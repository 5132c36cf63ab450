/*
 * Links a placed improvement to its node and neighbors: when the node initializes, every adjacent
 * Town recounts its type, and a LifespanTracker, when present, flashes the node red in its last 20
 * years and replaces it with a build location when it ends.
 */
using UnityEngine;
using System.Collections.Generic;

public class TownImprovement : MonoBehaviour {
	public TownCulture Culture;
	public int Price = 1000;
	public int RequiredGeneration = 1;
	public NodeType[] BuildsInto;
	
	private Node _node;
	private Fader _fader;
	
	public LifespanTracker Life { get; private set; }
	
	private void Awake() {
		_node = GetComponent<Node>();
		_node.Initialized += OnNodeInitialized;
		Life = GetComponent<LifespanTracker>();
		if (Life != null) {
			Life.RemainingLifeChanged += OnRemainingLifeChanged;
			Life.LifespanReached += OnLifespanReached;
		}
		
		_fader = GetComponent<Fader>();
	}

	private void OnRemainingLifeChanged(int remainingLife) {
		// Under 20 remaining years an endless red bounce starts if none is running; at 20 or more
		// any fade is stopped.
		if (remainingLife < 20) {
			if (_fader && !_fader.isColorFading()) {
				_fader.BounceColor(1, Color.white, new Color(1, 0, 0, 0.5f), -1f);
			}
		} else {
			if (_fader && _fader.isColorFading()) {
				_fader.StopColorLerp();
			}
		}
	}

	private void OnLifespanReached(LifespanTracker life) {
		// Places a BuildLocation at this node's coordinates once the lifespan is reached.
		_node.HostWorldArea.PlaceNode(NodeType.BuildLocation, _node.WorldAreaCoords, true);
	}

	private void OnNodeInitialized(Node node) {
		List<Node> neighbors = _node.HostWorldArea.GetNeighbors(_node);
		for (int i = 0; i < neighbors.Count; ++i) {
			Town town = neighbors[i] as Town;
			if (town != null) {
				town.RefreshTownType();
			}
		}
	}

	public NodeType GetNodeType() {
		return _node.type;
	}
}
