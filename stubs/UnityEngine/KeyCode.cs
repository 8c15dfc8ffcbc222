// Part of the stand-in for the Unity engine: the key codes the scripts poll (Unity's values).
namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27,
        L = 108,
        R = 114,
        Keypad2 = 258,
        Keypad4 = 260,
        Keypad6 = 262,
        Keypad8 = 264,
        KeypadDivide = 267,
        KeypadMinus = 269,
        KeypadPlus = 270,
        KeypadEnter = 271,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
    }
}
