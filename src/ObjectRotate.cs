/*
 * Spins an object about its Y axis at rotateSpeed degrees per second once Startup has run; Startup
 * and RemoveFog register its vector line with fog brightness or none.
 */
using UnityEngine;
using System;

[Serializable]
public class ObjectRotate : MonoBehaviour
{
    public float rotateSpeed = 90.0f;
    private Transform myTransform;

    [HideInInspector]
    public Vectrosity.VectorLine line;

    public virtual void Startup()
    {
        VectorManager.ObjectSetup(this.gameObject, line, Vectrosity.Visibility.Dynamic, Vectrosity.Brightness.Fog);
        myTransform = transform;
    }

    public virtual void RemoveFog()
    {
        VectorManager.ObjectSetup(this.gameObject, line, Vectrosity.Visibility.Dynamic, Vectrosity.Brightness.None);
    }

    public virtual void Update()
    {
        // myTransform stays null until Startup, so nothing spins before it.
        if (myTransform) myTransform.Rotate(Vector3.up * rotateSpeed * Time.deltaTime);
    }
}
