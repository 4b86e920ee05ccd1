/*
 * Declares the class Change in the Assets.Scripts namespace; it has no members.
 */
namespace Assets.Scripts
{
	public class Change
	{
	}
}
