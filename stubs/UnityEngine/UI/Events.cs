// Part of the engine's stand-in (UnityEngine.Events): the scripts only import the namespace.
namespace UnityEngine.Events
{
    public delegate void UnityAction();
}
