/*
 * Stores one wall segment as two endpoints, tagged with a new random GUID string at construction.
 */
using System;
using UnityEngine;

public class homeTempWall
{
    public homeTempWall(Vector2 p1V2, Vector2 p2V2)
    {
        p1 = new Vector2(p1V2.x, p1V2.y);
        p2 = new Vector2(p2V2.x, p2V2.y);
        GUID = Guid.NewGuid().ToString();
    }
    /// <summary>
    /// The public setter lets callers replace the GUID afterwards.
    /// </summary>
    public string GUID { get; set; }
    public Vector2 p1 { get; set; }
    public Vector2 p2 { get; set; }
}
