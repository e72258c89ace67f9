/*
 * UFO record: ModelData plus suckTime and refreshMove, serializable so that arrays of it show in
 * the inspector.
 */
using UnityEngine;

[System.Serializable]
public class UfoData : ModelData
{   
    public float suckTime;
    public float refreshMove;
}
