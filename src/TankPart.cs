using UnityEngine;
using System.Collections;
using Vectrosity;

/// <summary>
/// A piece of debris from an exploded tank. Manager.MakeTankExplosion sets its line right after
/// Instantiate; the piece joins the objects that the field wrap moves, then goes after lifeTime.
/// </summary>
[System.Serializable]
public class TankPart : MonoBehaviour
{
	private float lifeTime = 4;
	[HideInInspector]
	public VectorLine line;
	private int objectNumber;

	public virtual IEnumerator Start()
	{
		VectorManager.ObjectSetup(gameObject, line, Visibility.Dynamic, Brightness.Fog);
		objectNumber = Manager.use.ArrayAdd(transform, Manager.use.objects);
		yield return new WaitForSeconds(lifeTime);
		Manager.use.ArrayRemove(objectNumber, Manager.use.objects);
		Destroy(gameObject);
	}
}
