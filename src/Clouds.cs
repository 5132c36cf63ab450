/*
 * Covers the world grid with one Cloud per cell, created from a prefab in Awake, and opens or
 * closes them by coordinates. SetOpen swaps a cell's center and then sets the edges it shares with
 * its four neighbors, so open cells show edges only toward closed or off-map cells; IsOpen reports
 * cells outside the world as closed.
 */
using UnityEngine;

public class Clouds : MonoBehaviour {

	private WorldArea _worldArea;
	private Cloud[,] _map;
	private GameObject _cloudGameObject;

	private void Awake () {
		_worldArea = transform.parent.GetComponent<WorldArea>();
		_map = new Cloud[_worldArea.WorldWidth, _worldArea.WorldHeight];
		_cloudGameObject = Resources.Load<GameObject>("Nodes/Cloud");

		for (int y=0; y<_worldArea.WorldHeight; y++) {
			for (int x=0; x<_worldArea.WorldWidth; x++) {
				
				Cloud cloud = Instantiate<GameObject>(_cloudGameObject).GetComponent<Cloud>();
				cloud.transform.position = _worldArea.CoordsToPosition(x,y);
				cloud.transform.SetParent(transform);

				_map[x,y] = cloud;
			
			}
		}
	}

	public void SetOpen (Coords coords, bool open) {
		// Coordinates outside the world are ignored.
		if (_worldArea.InRange(coords)) {
			
			Cloud cloud = _map[coords.x,coords.y];
		
			// if something changed
			if (cloud.Open != open) {

				// start with the center
				cloud.SetSide(Direction.None, !open);

				foreach (Direction direction in DirectionHelper.SideDirections) {
					Coords neighborCoords = coords + direction;

					// Get the neighbor
					Cloud neighbor = null;
					if (_worldArea.InRange(neighborCoords)) { neighbor = _map[neighborCoords.x,neighborCoords.y]; }
					
					// if neighbor not set or not opened, set side
					if (neighbor == null || !neighbor.Open) {
						cloud.SetSide(direction, open);
					}
					
					// neighbor exists and is opened, do not open shared side
					else {
						cloud.SetSide(direction, false);
						// Example: opening a cell whose east neighbor is open hides both shared
						// edges, this cell's east edge and the neighbor's west edge; closing it
						// later shows the neighbor's west edge again.
						neighbor.SetSide(DirectionHelper.Flip(direction), !open);
					}
				}

			}
		}
	}

	public bool IsOpen (Vector3 position) {
		return IsOpen(_worldArea.PositionToCoords(position));
	}

	public bool IsOpen (Coords coords) {
		bool open = false;
		if (_worldArea.InRange(coords)) {
			open = _map[coords.x,coords.y].Open;
		}
		return open;
	}
}
