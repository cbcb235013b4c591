/*
 * Each frame turns arm around axis's position about axis.up, at speed degrees per second.
 */
using UnityEngine;

public class SpinArm : MonoBehaviour
{
	[SerializeField] private Transform arm;
	[SerializeField] private float speed;
	[SerializeField] private Transform axis;

	private float swingTime;

	private void Update()
	{
		arm.RotateAround(axis.position, axis.up, speed * Time.deltaTime);
	}
}
