/// <summary>
/// A node type that adds no fields or methods of its own to Node.
/// </summary>
public class Tavern : Node
{
    #region Fields
    #endregion

    #region Methods
    #endregion
}
