// Stand-in for the game's gamepad input library: a device's buttons and a player's actions,
// pressed by the host.
using UnityEngine;

namespace InControl
{
    public class InputControl
    {
        private int pressedFrame = -1;
        private float heldUntil = -1f;

        /// <summary>True in the one frame after the host pressed it.</summary>
        public bool WasPressed => pressedFrame == Time.frameCount;
        public bool IsPressed => Time.frameCount >= pressedFrame && Time.time < heldUntil;

        /// <summary>The host presses it from the next frame on and holds it that long.</summary>
        public void Press(float seconds)
        {
            pressedFrame = Time.frameCount + 1;
            heldUntil = Time.time + Mathf.Max(seconds, EngineLoop.FrameSeconds) + 1e-4f;
        }
    }

    public class InputDevice
    {
        public readonly InputControl DPadDown = new InputControl(), DPadLeft = new InputControl(),
            DPadRight = new InputControl(), DPadUp = new InputControl(), RightStickButton = new InputControl();
    }
}
