using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A cube of Size blocks a side, its blocks taken from the world's cache and drawn as a mesh of the
/// block faces that border air.
/// </summary>
public class Chunk : MonoBehaviour
{
	public const int Size = 16;
	public const int LogSize = 4;

	/// <summary>
	/// The chunk's corner, in blocks.
	/// </summary>
	public Vector3 Position;
	public bool Drawn;
	public bool Dirty;

	private byte[] blocks;
	private World world;

	// Each face: the direction it looks to and its four corners, relative to the block's corner.
	private static readonly Vector3[] faceDirections = {
		Vector3.forward, Vector3.back, Vector3.left, Vector3.right, Vector3.up, Vector3.down
	};
	private static readonly Vector3[][] faceCorners = {
		new[] { new Vector3(1, 0, 1), new Vector3(1, 1, 1), new Vector3(0, 1, 1), new Vector3(0, 0, 1) },
		new[] { new Vector3(0, 0, 0), new Vector3(0, 1, 0), new Vector3(1, 1, 0), new Vector3(1, 0, 0) },
		new[] { new Vector3(0, 0, 1), new Vector3(0, 1, 1), new Vector3(0, 1, 0), new Vector3(0, 0, 0) },
		new[] { new Vector3(1, 0, 0), new Vector3(1, 1, 0), new Vector3(1, 1, 1), new Vector3(1, 0, 1) },
		new[] { new Vector3(0, 1, 0), new Vector3(0, 1, 1), new Vector3(1, 1, 1), new Vector3(1, 1, 0) },
		new[] { new Vector3(0, 0, 1), new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(1, 0, 1) },
	};

	public void Populate(Vector3 position)
	{
		if (world == null)
			world = GameObject.Find("World").GetComponent<World>();
		Position = position;
		blocks = world.Cache.GetChunkData(position);
	}

	public void DePopulate()
	{
		blocks = null;
	}

	public void Clear()
	{
		GetComponent<MeshFilter>().mesh.Clear();
		Drawn = false;
	}

	public void Draw()
	{
		Draw(false);
	}

	/// <summary>
	/// Builds the mesh when the blocks changed, or always when force is set.
	/// </summary>
	public void Draw(bool force)
	{
		if (blocks == null || (!force && !Dirty && Drawn))
			return;

		List<Vector3> vertices = new List<Vector3>();
		List<int> triangles = new List<int>();
		List<Vector2> uv = new List<Vector2>();
		Rect[] uvs = world.GetUVs();

		for (int z = 0; z < Size; z++)
			for (int y = 0; y < Size; y++)
				for (int x = 0; x < Size; x++)
				{
					byte type = blocks[x + Size * (y + Size * z)];
					if (type == (byte)BlockType.Air)
						continue;
					Vector3 block = new Vector3(x, y, z);
					for (int f = 0; f < faceDirections.Length; f++)
					{
						if (GetBlock(block + faceDirections[f]) != (byte)BlockType.Air)
							continue;
						int first = vertices.Count;
						foreach (Vector3 corner in faceCorners[f])
							vertices.Add(block + corner);
						triangles.AddRange(new[] { first, first + 1, first + 2, first, first + 2, first + 3 });
						Rect r = uvs[type];
						uv.Add(new Vector2(r.xMin, r.yMin));
						uv.Add(new Vector2(r.xMin, r.yMax));
						uv.Add(new Vector2(r.xMax, r.yMax));
						uv.Add(new Vector2(r.xMax, r.yMin));
					}
				}

		Mesh mesh = GetComponent<MeshFilter>().mesh;
		mesh.Clear();
		mesh.vertices = vertices.ToArray();
		mesh.triangles = triangles.ToArray();
		mesh.uv = uv.ToArray();
		GetComponent<Renderer>().material.mainTexture = world.GetGroundTexture();
		Dirty = false;
		Drawn = true;
	}

	/// <summary>
	/// A block inside this chunk, or through the world for one across its edge.
	/// </summary>
	private int GetBlock(Vector3 local)
	{
		if (local.x >= 0 && local.y >= 0 && local.z >= 0 && local.x < Size && local.y < Size && local.z < Size)
			return blocks[(int)local.x + Size * ((int)local.y + Size * (int)local.z)];
		return world.GetBlock(Position + local);
	}
}
