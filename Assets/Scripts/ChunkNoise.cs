using System;

namespace Assets.Scripts
{
	/// <summary>
	/// Seeded gradient noise: the same seed always gives the same values, another seed other ones.
	/// </summary>
	public class ChunkNoise
	{
		private readonly int[] perm = new int[512];

		public ChunkNoise(int seed)
		{
			int[] p = new int[256];
			for (int i = 0; i < p.Length; i++)
				p[i] = i;
			Random random = new Random(seed);
			for (int i = p.Length - 1; i > 0; i--)
			{
				int j = random.Next(i + 1);
				int t = p[i]; p[i] = p[j]; p[j] = t;
			}
			for (int i = 0; i < perm.Length; i++)
				perm[i] = p[i & 255];
		}

		/// <summary>
		/// The surface height of the column at x, z: each octave doubles the frequency and halves the
		/// amplitude of the one before.
		/// </summary>
		public float GetValue2D(int x, int z, int octaves, float frequency, int amplitude)
		{
			float value = 0;
			float amp = amplitude;
			for (int i = 0; i < octaves; i++)
			{
				value += Noise(x * frequency, 0.5f, z * frequency) * amp;
				frequency *= 2;
				amp /= 2;
			}
			return value;
		}

		/// <summary>
		/// Fills the map with noise from the point x, y, z on, one cell being 1/scale of the noise's
		/// period, times amplitude.
		/// </summary>
		public void FillMap3D(float[,,] map, int x, int y, int z, float scale, float amplitude)
		{
			for (int i = 0; i < map.GetLength(0); i++)
				for (int j = 0; j < map.GetLength(1); j++)
					for (int k = 0; k < map.GetLength(2); k++)
						map[i, j, k] = Noise((x + i) / scale, (y + j) / scale, (z + k) / scale) * amplitude;
		}

		/// <summary>
		/// Gradient noise in -1 to 1 at a point.
		/// </summary>
		public float Noise(float x, float y, float z)
		{
			int xi = (int)Math.Floor(x), yi = (int)Math.Floor(y), zi = (int)Math.Floor(z);
			x -= xi; y -= yi; z -= zi;
			xi &= 255; yi &= 255; zi &= 255;
			float u = Fade(x), v = Fade(y), w = Fade(z);
			int a = perm[xi] + yi, aa = perm[a] + zi, ab = perm[a + 1] + zi;
			int b = perm[xi + 1] + yi, ba = perm[b] + zi, bb = perm[b + 1] + zi;
			return Lerp(w,
				Lerp(v, Lerp(u, Grad(perm[aa], x, y, z), Grad(perm[ba], x - 1, y, z)),
					Lerp(u, Grad(perm[ab], x, y - 1, z), Grad(perm[bb], x - 1, y - 1, z))),
				Lerp(v, Lerp(u, Grad(perm[aa + 1], x, y, z - 1), Grad(perm[ba + 1], x - 1, y, z - 1)),
					Lerp(u, Grad(perm[ab + 1], x, y - 1, z - 1), Grad(perm[bb + 1], x - 1, y - 1, z - 1))));
		}

		private static float Fade(float t)
		{
			return t * t * t * (t * (t * 6 - 15) + 10);
		}

		private static float Lerp(float t, float a, float b)
		{
			return a + t * (b - a);
		}

		private static float Grad(int hash, float x, float y, float z)
		{
			int h = hash & 15;
			float u = h < 8 ? x : y;
			float v = h < 4 ? y : (h == 12 || h == 14 ? x : z);
			return ((h & 1) == 0 ? u : -u) + ((h & 2) == 0 ? v : -v);
		}
	}
}
