/*
 * Declares a callback that receives 2D collider and collision data plus a keyword string.
 */
using UnityEngine;

public interface ICollidable
{
	void Collision(Collider2D collider, Collision2D collision, string keyword);
}
