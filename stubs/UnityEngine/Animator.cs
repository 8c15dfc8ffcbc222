// Part of the stand-in for the Unity engine: the animation state machine component (a Behaviour, not a script); nothing moves.
namespace UnityEngine
{
    public class Animator : Behaviour
    {
    }
}
