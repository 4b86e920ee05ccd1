// Stand-in for the LibNoise.Unity names that BlockCache declares fields of; nothing of theirs is called.
namespace LibNoise.Unity
{
    public class Noise2D { }
}

namespace LibNoise.Unity.Generator
{
    public class RiggedMultifractal { }
}

namespace LibNoise.Unity.Fractal
{
    class FractalNamespace { }
}

namespace LibNoise.Unity.Operator
{
    class OperatorNamespace { }
}
