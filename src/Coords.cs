using System;

/// <summary>
/// A cell of a WorldArea grid: x grows to the east, y to the north.
/// </summary>
public struct Coords : IEquatable<Coords>
{
    public int x;
    public int y;

    /// <summary>
    /// Offsets of the four sides in the order West, North, East, South, the order of
    /// DirectionHelper.SideDirections, so (int)direction - 1 indexes it.
    /// </summary>
    private static readonly Coords[] _sideCoords = {
        new Coords(-1, 0),
        new Coords(0, 1),
        new Coords(1, 0),
        new Coords(0, -1)
    };

    public static Coords[] SideCoords
    {
        get { return _sideCoords; }
    }

    public Coords(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    public int SqrDistance(Coords other)
    {
        int dx = other.x - x;
        int dy = other.y - y;
        return dx * dx + dy * dy;
    }

    /// <summary>
    /// A single step to one of the four sides gives its direction, and no step gives
    /// Direction.None (standing still); any other delta returns false.
    /// </summary>
    public static bool CoordsToDirection(Coords delta, out Direction direction)
    {
        direction = Direction.None;
        if (delta == new Coords(0, 0))
        {
            return true;
        }
        for (int i = 0; i < _sideCoords.Length; i++)
        {
            if (_sideCoords[i] == delta)
            {
                direction = DirectionHelper.SideDirections[i];
                return true;
            }
        }
        return false;
    }

    public static Coords operator +(Coords a, Coords b)
    {
        return new Coords(a.x + b.x, a.y + b.y);
    }

    public static Coords operator -(Coords a, Coords b)
    {
        return new Coords(a.x - b.x, a.y - b.y);
    }

    /// <summary>
    /// Direction.None adds nothing.
    /// </summary>
    public static Coords operator +(Coords a, Direction d)
    {
        if (d == Direction.None)
        {
            return a;
        }
        return a + _sideCoords[(int)d - 1];
    }

    public static bool operator ==(Coords a, Coords b)
    {
        return a.x == b.x && a.y == b.y;
    }

    public static bool operator !=(Coords a, Coords b)
    {
        return !(a == b);
    }

    public bool Equals(Coords other)
    {
        return this == other;
    }

    public override bool Equals(object obj)
    {
        return obj is Coords && this == (Coords)obj;
    }

    public override int GetHashCode()
    {
        return x * 397 ^ y;
    }
}
