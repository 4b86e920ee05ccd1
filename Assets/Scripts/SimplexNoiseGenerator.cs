/*
 * Declares the class SimplexNoiseGenerator in Assets.Scripts; the class has no members.
 */
namespace Assets.Scripts
{
	public class SimplexNoiseGenerator
	{
	}
}
