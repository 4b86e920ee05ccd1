/*
 * Three-level noise quality setting, ordered from Low to High.
 */
namespace LibNoise.Unity
{
	public enum QualityMode
	{
		Low,
		Medium,
		High
	}
}
