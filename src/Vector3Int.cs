/*
 * Serializable integer triple built by flooring each component, so negative fractions round down,
 * e.g. (-0.5, 2.9, 3) becomes (-1, 2, 3).
 */
using System;
using UnityEngine;

[Serializable]
public class Vector3Int
{
    public int x;
    public int y;
    public int z;

    public Vector3Int(float _x, float _y, float _z)
    {
        x = Mathf.FloorToInt(_x);
        y = Mathf.FloorToInt(_y);
        z = Mathf.FloorToInt(_z);
    }

    public Vector3Int(Vector3 _pos)
    {
        x = Mathf.FloorToInt(_pos.x);
        y = Mathf.FloorToInt(_pos.y);
        z = Mathf.FloorToInt(_pos.z);
    }
}
