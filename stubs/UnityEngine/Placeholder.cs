// Stand-in for the UnityEngine namespace (Unity engine); filled by the engine stand-in.
namespace UnityEngine
{
}
