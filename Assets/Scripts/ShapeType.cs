/*
 * Groups an array of prefab GameObjects into one serializable object.
 */
using System;
using UnityEngine;
using Boo.Lang;
/// <summary>
/// Serializable lets Unity save and edit instances held in fields.
/// </summary>
[Serializable]
public class ShapeType
{
    public GameObject[] shapePrefabs;
}
