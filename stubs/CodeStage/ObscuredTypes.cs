// Stand-in for the Anti-Cheat Toolkit's CodeStage.AntiCheat.ObscuredTypes namespace: the scripts
// only name it in a using line, so it holds nothing but this marker.
namespace CodeStage.AntiCheat.ObscuredTypes
{
    internal static class Marker { }
}
