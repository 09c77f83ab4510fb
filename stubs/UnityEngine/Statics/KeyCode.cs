// Stand-in for the engine's KeyCode: the keys src reads plus the common letters, digits and arrows.
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Return = 13, Escape = 27,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        RightShift = 303, LeftShift,
        Menu = 319,
        Mouse0 = 323,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4,
        JoystickButton5, JoystickButton6
    }
}
