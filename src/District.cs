/*
 * Node subtype with no members of its own; its behavior comes entirely from Node.
 */
using I2.Loc;
using UnityEngine;

public class District : Node
{
}
