// Stand-in for the on-screen joystick and button package; the host sets the values.
using UnityEngine;

namespace SimpleInputNamespace
{
    public class Joystick : MonoBehaviour
    {
        public Vector2 Value;
    }

    public class ButtonInputUI : MonoBehaviour
    {
        public SimpleInput.ButtonInput button = new SimpleInput.ButtonInput();
    }

    public class SimpleInput
    {
        public class ButtonInput
        {
            public bool value;
        }
    }
}
