/*
 * Marks the assigned destroyable object as destroyed when this object collides with anything whose
 * name differs from bname.
 */
using UnityEngine;
using FistVR;

public class Clustershit : MonoBehaviour
{
    public FVRDestroyableObject DO;
    public string bname;
    void OnCollisionEnter(Collision collision)
    {
        string hitName = collision.collider.gameObject.name;
        if (hitName != bname)
        {
            DO.m_isDestroyed = true;
        }
    }
}
