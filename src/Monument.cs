/*
 * A node kind with no behaviour beyond what Node provides.
 */
using UnityEngine;
using I2.Loc;

public class Monument : Node
{
}
