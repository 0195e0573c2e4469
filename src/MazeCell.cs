/*
 * One maze cell: a visited flag, one flag per wall side, and a goal marker.
 */
using System;


using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using Random = UnityEngine.Random;

public class MazeCell
{
    public bool IsVisited;
    public bool WallRight;
    public bool WallFront;
    public bool WallLeft;
    public bool WallBack;
    public bool IsGoal;
}
