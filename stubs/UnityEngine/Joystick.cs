// Stand-in for the Joystick Pack (Joystick, VariableJoystick): a held, dragged pointer gives the stick's Direction.
using UnityEngine;

public class Joystick : MonoBehaviour
{
    const float HandleRange = 100f;
    Vector2 input = Vector2.zero;
    Vector2 pressedAt;
    bool dragging;

    public Vector2 Direction => input;

    public void Reset()
    {
        input = Vector2.zero;
        dragging = false;
    }

    /// <summary>
    /// Polls the mouse anywhere on screen, unlike the Joystick Pack, which takes pointer events on
    /// its own UI area.
    /// </summary>
    protected virtual void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            pressedAt = Input.mousePosition;
            dragging = true;
        }
        if (!Input.GetMouseButton(0))
        {
            Reset();
            return;
        }
        if (dragging)
        {
            Vector2 delta = (Vector2)Input.mousePosition - pressedAt;
            input = delta.magnitude > HandleRange ? delta / delta.magnitude : delta / HandleRange;
        }
    }
}

public class VariableJoystick : Joystick
{
    public static VariableJoystick instance;

    void Awake()
    {
        instance = this;
    }
}
