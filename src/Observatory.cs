/*
 * A node whose action is always available and opens up to four random cloud-covered cells in its
 * world area, then reports completion.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Observatory : Node
{
    public override bool HasAction()
    {
        return true;
    }

    public override void DoAction()
    {
        StartCoroutine(OpenRandomClouds());
    }

    IEnumerator OpenRandomClouds()
    {
        // The scan starts one frame after DoAction returns.
        yield return null;

        List<Coords> cloudCoveredCoords = new List<Coords>();

        var coords = new Coords();
        for(coords.y = 0; coords.y < HostWorldArea.WorldHeight; coords.y++)
        {
            for(coords.x = 0; coords.x < HostWorldArea.WorldWidth; coords.x++)
            {
                if(!HostWorldArea.Clouds.IsOpen(coords))
                {
                    cloudCoveredCoords.Add(coords);
                }
            }
        }

        int cloudCount = 4;

        for(int i = 0; i < cloudCount && cloudCoveredCoords.Count > 0; i++)
        {
            int randomIndex = Random.Range(0,cloudCoveredCoords.Count);
            HostWorldArea.Open(cloudCoveredCoords[randomIndex]);
            // Removing the chosen cell keeps the picks distinct, and the loop stops early when
            // fewer than four cells are covered.
            cloudCoveredCoords.RemoveAt(randomIndex);
        }

        ReportActionComplete();
    }
}
