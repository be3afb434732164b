/*
 * Declares how a damageable object is hurt, pushed or killed, and exposes its Transform.
 */
using UnityEngine;

public interface IDamage
{
	void Hurt(float damage, Vector3 position, GameObject source);

	void Push(float damage, Vector3 position);

	void Kill();

	Transform getTransform();
}
