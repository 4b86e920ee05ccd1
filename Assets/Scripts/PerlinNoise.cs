/// <summary>
/// Declares the class PerlinNoise in the global namespace, with no members.
/// </summary>
public class PerlinNoise
{
}
