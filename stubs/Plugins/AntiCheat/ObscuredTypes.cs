// Stand-in for the Anti-Cheat Toolkit's CodeStage.AntiCheat.ObscuredTypes namespace: the scripts only name it in a
// using directive, so it holds one placeholder type to exist in the assembly.
namespace CodeStage.AntiCheat.ObscuredTypes
{
    internal static class ObscuredTypesPlaceholder
    {
    }
}
