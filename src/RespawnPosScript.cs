/*
 * Keeps a static list of respawn points, one added by each instance as it awakes, and picks the
 * one farthest from a given position.
 */
using System.Collections.Generic;
using UnityEngine;

public class RespawnPosScript : MonoBehaviour
{
    public static List<Vector3> respawnPositions = new List<Vector3>();
    private void Awake()
    {
        respawnPositions.Add(transform.position);
    }

    /// <summary>
    /// Strict &gt; comparison keeps the first of equally distant points. An empty list returns
    /// orgPos.
    /// </summary>
    public static Vector3 GetFurthestPoint(Vector3 orgPos)
    {
        float maxDist = 0;
        Vector3 bestPoint = orgPos;
        foreach(Vector3 pos in respawnPositions)
        {
            float dist = Vector3.Distance(orgPos, pos);
            if(dist > maxDist)
            {
                maxDist = dist;
                bestPoint = pos;
            }
        }
        return bestPoint;
    }
}
