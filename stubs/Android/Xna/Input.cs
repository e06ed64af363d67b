// Stand-in for MonoGame's Microsoft.Xna.Framework.Input: the Android back key seen as GamePad Back, pressed by the device.
namespace Microsoft.Xna.Framework.Input
{
    public enum ButtonState
    {
        Released = 0,
        Pressed = 1
    }

    public struct GamePadButtons
    {
        internal GamePadButtons(ButtonState back)
        {
            Back = back;
        }

        public ButtonState Back { get; }
    }

    public struct GamePadState
    {
        internal GamePadState(GamePadButtons buttons)
        {
            Buttons = buttons;
        }

        public GamePadButtons Buttons { get; }
    }

    public static class GamePad
    {
        // The back key as the device holds it (pressed for one frame by the device's `back` step).
        public static ButtonState BackButton { get; set; }

        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            return new GamePadState(new GamePadButtons(playerIndex == PlayerIndex.One ? BackButton : ButtonState.Released));
        }
    }
}
