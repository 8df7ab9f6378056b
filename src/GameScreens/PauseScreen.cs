/*
 * Shows a pause menu with four vertically stacked buttons (Resume, Restart, Toggle BGM, Main Menu)
 * under a centred "Game Paused" title. Keyboard and gamepad input move a single highlight through
 * the list, and a confirm key runs the same handler as that button's own onClick event. Every
 * handler except the BGM toggle puts the highlight back on the first button, so the next pause
 * opens on Resume. The handlers leave the menu by setting ScreenManager.SpecialScreenState, and
 * can restart or reset ScreenManager.CurrentScreen before doing so.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Experiment_626.ScreenManaging;
using Experiment_626.GameComponents;

namespace Experiment_626.GameScreens
{
    public class PauseScreen : TopScreen
    {
        const string pauseText = "Game Paused";
        Color fontColor;
        /// <summary>
        /// Buttons are stored in the order Resume, Restart, Toggle BGM, Main Menu; the indices 0 to
        /// 3 used by the activation switch in Update depend on this order.
        /// </summary>
        List<Button> buttons;
        public PauseScreen(Game game, ScreenManager manager)
            : base(game, ref manager)
        {
            buttons = new List<Button>();
            fontColor = Color.Orange;
        }
        public override void Initialize()
        {
            base.Initialize();
        }
        public override void LoadContent()
        {
            // Each GameTextures key must already be loaded; a missing key makes the dictionary
            // indexer throw before any button is added.
            buttons.Add(new Button(ScreenManager.Input, ScreenManager.GameTextures["Button"],
                                                        ScreenManager.GameTextures["ButtonShadow"],
                                                        ScreenManager.GameTextures["IconNew"],
                                                        ScreenManager.GameTextures["IconNewAfter"],
                                                        0,
                                                        0,
                                                        0.675f,
                                                        0.675f,
                                                        ScreenManager.DefaultFont,
                                                        "Resume"));
            // The first button is centred horizontally, and its top sits 90 pixels below the
            // height of one BigFont line, which leaves room for the title drawn at y = 70.
            buttons[0].setPosition(Game.GraphicsDevice.Viewport.Width / 2 - buttons[0].ButtonWidth / 2, Convert.ToInt16(ScreenManager.BigFont.MeasureString("A").Y) + 90);
            buttons[0].onClick += new EventHandler(resumeButton_onClick);

            buttons.Add(new Button(ScreenManager.Input, ScreenManager.GameTextures["Button"],
                                                        ScreenManager.GameTextures["ButtonShadow"],
                                                        ScreenManager.GameTextures["IconChallenge"],
                                                        ScreenManager.GameTextures["IconChallengeAfter"],
                                                        0,
                                                        0,
                                                        0.675f,
                                                        0.675f,
                                                        ScreenManager.DefaultFont,
                                                        "Restart"));
            // Each later button takes the previous button's X and sits one button height plus 60
            // pixels below it; for example, if Resume is at Y 130 and is 100 high, Restart is at
            // 290.
            buttons[1].setPosition(Convert.ToInt16(buttons[0].ButtonPosition.X), Convert.ToInt16(buttons[0].ButtonPosition.Y + buttons[0].ButtonHeight) + 60);
            buttons[1].onClick += new EventHandler(restartButton_onClick);

            buttons.Add(new Button(ScreenManager.Input, ScreenManager.GameTextures["Button"],
                                                        ScreenManager.GameTextures["ButtonShadow"],
                                                        ScreenManager.GameTextures["IconQuit"],
                                                        ScreenManager.GameTextures["IconQuitAfter"],
                                                        0,
                                                        0,
                                                        0.675f,
                                                        0.675f,
                                                        ScreenManager.DefaultFont,
                                                        "Toggle BGM"));
            buttons[2].setPosition(Convert.ToInt16(buttons[1].ButtonPosition.X), Convert.ToInt16(buttons[1].ButtonPosition.Y + buttons[1].ButtonHeight) + 60);
            buttons[2].onClick += new EventHandler(ToggleBGMButton_onClick);

            buttons.Add(new Button(ScreenManager.Input, ScreenManager.GameTextures["Button"],
                                                        ScreenManager.GameTextures["ButtonShadow"],
                                                        ScreenManager.GameTextures["IconMenu"],
                                                        ScreenManager.GameTextures["IconMenuAfter"],
                                                        0,
                                                        0,
                                                        0.675f,
                                                        0.675f,
                                                        ScreenManager.DefaultFont,
                                                        "Main Menu"));
            buttons[3].setPosition(Convert.ToInt16(buttons[2].ButtonPosition.X), Convert.ToInt16(buttons[2].ButtonPosition.Y + buttons[2].ButtonHeight) + 60);
            buttons[3].onClick += new EventHandler(MenuButton_onClick);
            
            // Marks the starting highlight; buttonIndex must be in 0..3 here, or the list indexer
            // throws.
            buttons[buttonIndex].BtnState = GameButtonState.MouseOver;
            
            base.LoadContent();
        }

        /// <summary>
        /// Leaving for the menu resets the level passively, so it is hidden, inactive and paused
        /// with its countdown re-armed, but its TempScore is kept.
        /// </summary>
        void MenuButton_onClick(object sender, EventArgs e)
        {
            buttons[buttonIndex].BtnState = GameButtonState.Normal;
            buttonIndex = 0;
            buttons[buttonIndex].BtnState = GameButtonState.MouseOver;
            ScreenManager.CurrentScreen.ResetPassive();
            // Background music is restarted only when the BGM setting is on.
            if (ScreenManager.onBGM)
                ScreenManager.PlayBGM();
            // Re-evaluates which stages are locked before the menu is shown.
            ScreenManager.CheckLockedStages();
            ScreenManager.SpecialScreenState = SpecialScreen.Menu;
        }
        /// <summary>
        /// Restart clears the level's TempScore and makes it drawn, active and unpaused again, so
        /// the "Ready" countdown runs once more before play resumes.
        /// </summary>
        void restartButton_onClick(object sender, EventArgs e)
        {
            buttons[buttonIndex].BtnState = GameButtonState.Normal;
            buttonIndex = 0;
            buttons[buttonIndex].BtnState = GameButtonState.MouseOver;
            ScreenManager.CurrentScreen.ResetActive();
            if (ScreenManager.onBGM)
                ScreenManager.PlayBGM();
            ScreenManager.SpecialScreenState = SpecialScreen.None;
        }
        /// <summary>
        /// Only flips the music setting; the highlight and the pause state stay as they are, so the
        /// menu remains open.
        /// </summary>
        void ToggleBGMButton_onClick(object sender, EventArgs e)
        {
            ScreenManager.ToggleBGM();
        }
        /// <summary>
        /// Resuming only clears the special-screen state and resets the highlight; it does not
        /// touch the level, so play continues from where it was paused.
        /// </summary>
        void resumeButton_onClick(object sender, EventArgs e)
        {
            buttons[buttonIndex].BtnState = GameButtonState.Normal;
            buttonIndex = 0;
            buttons[buttonIndex].BtnState = GameButtonState.MouseOver;
            ScreenManager.SpecialScreenState = SpecialScreen.None;
        }
        public override void Update(GameTime gameTime)
        {
            // Escape or gamepad B acts as a shortcut for Resume, whichever button is highlighted.
            if (ScreenManager.Input.isKeyPressed(Keys.Escape) || ScreenManager.Input.isButtonPressed(Buttons.B, PlayerIndex.One))
                resumeButton_onClick(buttons[0], EventArgs.Empty);
            if (ScreenManager.Input.isButtonPressed(Buttons.DPadDown, PlayerIndex.One) || ScreenManager.Input.isKeyPressed(Keys.Down) || ScreenManager.Input.isLeftStickPushedDown(PlayerIndex.One) || ScreenManager.Input.isRightStickPushedDown(PlayerIndex.One))
            {
                buttons[buttonIndex].BtnState = GameButtonState.Normal;
                // Moving down from the last entry wraps to the first: index 3 becomes 4, which
                // equals Count, and so becomes 0.
                buttonIndex += 1;
                if (buttonIndex == buttons.Count)
                    buttonIndex = 0;
                buttons[buttonIndex].BtnState = GameButtonState.MouseOver;
            }
            if (ScreenManager.Input.isButtonPressed(Buttons.DPadUp, PlayerIndex.One) || ScreenManager.Input.isKeyPressed(Keys.Up) || ScreenManager.Input.isLeftStickPushedUp(PlayerIndex.One) || ScreenManager.Input.isRightStickPushedUp(PlayerIndex.One))
            {
                buttons[buttonIndex].BtnState = GameButtonState.Normal;
                // Moving up from the first entry wraps to the last: index 0 becomes -1 and is set
                // to Count - 1, which is 3.
                buttonIndex -= 1;
                if (buttonIndex < 0)
                    buttonIndex = buttons.Count - 1;
                buttons[buttonIndex].BtnState = GameButtonState.MouseOver;
            }
            // Confirm keys run the handler that matches the highlighted index, following the list
            // order set in LoadContent.
            if (ScreenManager.Input.isButtonPressed(Buttons.A, PlayerIndex.One) || ScreenManager.Input.isKeyPressed(Keys.Space) || ScreenManager.Input.isKeyPressed(Keys.Enter))
            {
                switch (buttonIndex)
                {
                    case 0: resumeButton_onClick(buttons[buttonIndex], EventArgs.Empty);
                        break;
                    case 1: restartButton_onClick(buttons[buttonIndex], EventArgs.Empty);
                        break;
                    case 3: MenuButton_onClick(buttons[buttonIndex], EventArgs.Empty);
                        break;
                    case 2: ToggleBGMButton_onClick(buttons[buttonIndex], EventArgs.Empty);
                        break;
                }
            }
            // Buttons are updated after the keyboard and gamepad handling, so a state set above
            // reaches each button in the same frame.
            for (int i = 0; i < buttons.Count; i++)
                buttons[i].Update(gameTime);
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime, SpriteBatch sb)
        {
            sb.Begin();
            // The title is drawn twice, first in black 4 pixels down and right as a shadow and
            // then in orange on top; both X values centre the measured text width on the viewport.
            sb.DrawString(ScreenManager.BigFont, pauseText, new Vector2(Game.GraphicsDevice.Viewport.Width / 2 - ScreenManager.BigFont.MeasureString(pauseText).X / 2 + 4, 74), Color.Black);
            sb.DrawString(ScreenManager.BigFont, pauseText, new Vector2(Game.GraphicsDevice.Viewport.Width / 2 - ScreenManager.BigFont.MeasureString(pauseText).X / 2, 70), Color.Orange);
            for (int i = 0; i < buttons.Count; i++)
                buttons[i].Draw(sb);
            sb.End();
            base.Draw(gameTime, sb);
        }
    }
}
