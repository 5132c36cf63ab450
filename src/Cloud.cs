using UnityEngine;

public class Cloud : MonoBehaviour {

	private GameObject[] _sides; // 0 Center, 1 West, 2 North, 3 East, 4 South
	public bool Open {
		get {
			return !_sides[0].activeSelf; // Center is inactive
		}
	}

	private void Awake () {
		
		// count children and instantiate list
		Transform sidesTransform = transform.Find("Sides");
		// Slot 0 is reserved for Center, so the array is one longer than the Sides child count and
		// (int)direction indexes it directly.
		_sides = new GameObject[sidesTransform.childCount+1];

		// assign
		_sides[0] = transform.Find("Center").gameObject;

		for (int i=1; i<_sides.Length; i++) {
			_sides[i] = sidesTransform.GetChild(i-1).gameObject;
		}
	}

	public void SetSide (Direction direction, bool on) {

		// when turning on Center, also turn off all sides
		if (!Open && direction == Direction.None && on) {
			_sides[1].SetActive(false);
			_sides[2].SetActive(false);
			_sides[3].SetActive(false);
			_sides[4].SetActive(false);
		}

		// Direction.None must map to index 0 and West..South to 1..4, in the order of the Sides
		// children.
		_sides[(int)direction].SetActive(on);

	}
}
