/*
 * When a new generation starts, opens every cell whose SqrDistance from the lighthouse is at most
 * Range squared; with Range 2, a cell two steps away in a straight line opens, but the cell at
 * offset (2, 1), at 5, stays closed.
 */
using UnityEngine;
using I2.Loc;

public class Lighthouse : Node
{
    public int Range;

    public override void OnNewGenerationStarted()
    {
        base.OnNewGenerationStarted();

        float rangeSqr = Range*Range;

        var center = WorldAreaCoords;
        Coords coords = default(Coords);
        for(coords.y = center.y - Range; coords.y <= center.y + Range; coords.y++)
        {
            for(coords.x = center.x - Range; coords.x <= center.x + Range; coords.x++)
            {
                if(coords.SqrDistance(center) <= rangeSqr)
                {
                    HostWorldArea.Open(coords);
                }
            }
        }
    }
}
