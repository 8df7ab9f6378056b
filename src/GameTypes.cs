/*
 * Defines the shared enums for lose reasons, screen states, sound effects and button visual
 * states.
 */
namespace Experiment_626
{
    public enum LoseReason
    {
        TouchRock = 0,
        TouchFloor = 1,
        InadequateScore = 2,
    }

    public enum SpecialScreen
    {
        Menu,
        Pause,
        Win,
        Lose,
        StageSelect,
        End,
        Option,
        /// <summary>
        /// None means no special screen is shown, so the stage screen runs.
        /// </summary>
        None
    }

    /// <summary>
    /// The sounds ScreenManager.PlayEffectSound takes: 0 win, 1 lose, 2 collide.
    /// </summary>
    public enum soundEffect
    {
        Win = 0,
        Lose = 1,
        Collide = 2
    }

    public enum GameButtonState
    {
        Normal = 0,
        MouseOver = 1,
        Pressed = 2
    }
}
