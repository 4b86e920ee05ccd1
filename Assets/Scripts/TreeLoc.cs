using UnityEngine;

namespace Assets.Scripts
{
	/// <summary>
	/// A tree of one type, planted at a location inside a chunk.
	/// </summary>
	public class TreeLoc
	{
		public TreeType Type;
		public Vector3 Chunk;
		public Vector3 Location;

		public TreeLoc(TreeType type, Vector3 chunk, Vector3 location)
		{
			Type = type;
			Chunk = chunk;
			Location = location;
		}
	}
}
