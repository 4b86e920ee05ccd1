public class PerlinNoise
{
}
