// Part of the stand-in for the Unity engine: present only so `using UnityEngine.SceneManagement;` compiles.
namespace UnityEngine.SceneManagement
{
    public class SceneManager
    {
    }
}
