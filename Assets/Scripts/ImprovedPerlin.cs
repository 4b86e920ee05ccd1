/*
 * Declares the class ImprovedPerlin in the Assets.Scripts namespace; it has no members.
 */
namespace Assets.Scripts
{
	public class ImprovedPerlin
	{
	}
}
