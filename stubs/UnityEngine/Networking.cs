// Stand-in for Unity's UnityEngine.Networking namespace, which the scripts import but whose
// members they do not call. It draws nothing, plays no sound and simulates no physics.
namespace UnityEngine.Networking
{
    public class UnityWebRequest { }
}
