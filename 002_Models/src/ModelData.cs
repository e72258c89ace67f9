/*
 * Abstract base holding the id, hit points and speed that model records such as UfoData share.
 */
using UnityEngine;

public abstract class ModelData
{
    public int id;
    public float hp;
    public float speed;    
}
