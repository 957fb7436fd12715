/*
 * Per-type settings for a pooled particle, set in the Inspector.
 */
using System;
using UnityEngine;

[System.Serializable]
public class MyParticle
{
    public GameObject particlePrefab;
    public float scale;
    public int frequency;
    public float textureTileScale;
}
