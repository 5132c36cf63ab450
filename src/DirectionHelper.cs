/// <summary>
/// Lists the four side directions in West, North, East, South order for neighbor loops, and Flip
/// maps each to its opposite, returning any other direction unchanged.
/// </summary>
public static class DirectionHelper {

	public static Direction[] SideDirections = {
		Direction.West,
		Direction.North,
		Direction.East,
		Direction.South
	};

	public static Direction Flip (this Direction direction) {
		switch (direction) {
		
		case Direction.West:
			direction = Direction.East;
			break;
		case Direction.North:
			direction = Direction.South;
			break;
		case Direction.East:
			direction = Direction.West;
			break;
		case Direction.South:
			direction = Direction.North;
			break;

		default:
			break;
		}
		return direction;
	}
}
