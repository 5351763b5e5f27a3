/*
 * A serializable pair: a near distance and its mesh.
 */
using UnityEngine;

[System.Serializable]
public class LODs
{
    public float near;
    public Mesh mesh;
}
