/*
 * Local pose of an equipment item for the character with this id; rotation is in Euler degrees.
 */
using UnityEngine;

[System.Serializable]
public class EquipmentTransformData
{
	public int id;
	public Vector3 position;

	public Vector3 rotation;

	public Vector3 scale;
}
