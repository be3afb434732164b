/// <summary>
/// Declares a pair of calls that respawn and despawn an object.
/// </summary>
public interface ISpawnable
{
	void Respawn();

	void Despawn();
}
