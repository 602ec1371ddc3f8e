/*
 * Builds an obstacle's vector line from the shape picked by shapeNumber, then scales its box
 * collider's height and centre by that shape's Y factor so the collider follows the drawn shape.
 */
using UnityEngine;
using System;

[Serializable]
public class ObstacleControl : MonoBehaviour
{
    [HideInInspector]
    public int shapeNumber;

    public virtual void Start()
    {
        this.name = "Obstacle";
        Vectrosity.VectorLine line = Vectrosity.VectorLine.MakeLine("Obstacle", LineData.use.shapePoints[shapeNumber]);
        VectorManager.ObjectSetup(this.gameObject, line, Vectrosity.Visibility.Static, Vectrosity.Brightness.Fog);
        var boxCollider = GetComponent(typeof(BoxCollider)) as BoxCollider;
        // Example: collider height 2 with a shape factor of 1.5 becomes 3, and the centre is
        // scaled by the same factor.
        var size = boxCollider.size.y * LineData.use.shapeSizeY[shapeNumber];
        var boxColliderSize = boxCollider.size;
        boxColliderSize.y = size;
        boxCollider.size = boxColliderSize;
        var center = boxCollider.center.y * LineData.use.shapeSizeY[shapeNumber];
        var boxColliderCenter = boxCollider.center;
        boxColliderCenter.y = center;
        boxCollider.center = boxColliderCenter;
    }
}
