using UnityEngine;

/// <summary>
/// A place where players of one team (or any team, for Unset) come into the world.
/// </summary>
public class SpawnPoint
{
	public Vector3 Position;
	public Team Team;

	public SpawnPoint(Vector3 position, Team team)
	{
		Position = position;
		Team = team;
	}
}
