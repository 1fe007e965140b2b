/*
 * Holds a terrain identifier string as a serialized component field.
 */
using UnityEngine;

public class EasyRoads3DTerrainID : MonoBehaviour
{
    public string terrainid;
}
