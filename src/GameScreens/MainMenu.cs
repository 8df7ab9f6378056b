/*
 * Shows the main menu as five vertically stacked buttons in the top right: Resume, New Game,
 * Select Stage, Toggle BGM and Quit. They can be used by mouse or by keyboard and gamepad focus.
 * The inherited buttonIndex marks the focused button, whose state is set to MouseOver. Navigation
 * moves that focus, stepping over Resume while it is disabled, and confirming calls the same
 * handler a mouse click would. The handlers act through the shared ScreenManager to start and save
 * a new player, resume at the last completed level, open stage select, toggle music or exit.
 * Indices 0–4 are hard-coded in the handlers and in the confirm switch, so the order in which
 * buttons are added must stay fixed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Experiment_626.GameComponents;
using Experiment_626.ScreenManaging;

namespace Experiment_626.GameScreens
{
    public class MainMenu : TopScreen
    {
        Color fontColor;
        List<Button> buttons;
        
        public MainMenu(Game game, ScreenManager manager)
            : base(game, ref manager)
        {
            buttons = new List<Button>();
            fontColor = Color.Orange;
            // This runs after the base constructor's StartUp has set the index to 0. Focus starts
            // on Resume only when the manager reports a resumable game, otherwise on New Game.
            if (ScreenManager.resumable) buttonIndex = 0;
            else buttonIndex = 1;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void LoadContent()
        {
            buttons.Add(new Button(ScreenManager.Input, ScreenManager.GameTextures["Button"],
                                            ScreenManager.GameTextures["ButtonShadow"],
                                            ScreenManager.GameTextures["IconChallenge"],
                                            ScreenManager.GameTextures["IconChallengeAfter"],
                                            0, 0, 0.675f, 0.675f, ScreenManager.DefaultFont, "Resume Game"));
            // The first button sits 50 px in from the right edge and 100 px from the top. Each
            // later button is placed 40 px below the previous one's bottom. For example, a
            // ButtonHeight of 150 puts the second button at y = 100 + 150 + 40 = 290.
            buttons[0].setPosition(Game.GraphicsDevice.Viewport.Width - buttons[0].ButtonWidth - 50, 100);
            buttons[0].onClick += Resume_onClick;
            // With nothing to resume, Resume is disabled. Resume_onClick then ignores it, and
            // upward navigation steps over it.
            if (!ScreenManager.resumable) buttons[0].disabled = true;


            buttons.Add(new Button(ScreenManager.Input, ScreenManager.GameTextures["Button"],
                                            ScreenManager.GameTextures["ButtonShadow"],
                                            ScreenManager.GameTextures["IconNew"],
                                            ScreenManager.GameTextures["IconNewAfter"],
                                            0, 0, 0.675f, 0.675f, ScreenManager.DefaultFont, "New Game"));
            buttons[1].setPosition(Convert.ToInt16(buttons[0].ButtonPosition.X), Convert.ToInt16(buttons[0].ButtonPosition.Y + buttons[0].ButtonHeight + 40));
            buttons[1].onClick += New_onClick;

            buttons.Add(new Button(ScreenManager.Input, ScreenManager.GameTextures["Button"],
                                            ScreenManager.GameTextures["ButtonShadow"],
                                            ScreenManager.GameTextures["IconMulti"],
                                            ScreenManager.GameTextures["IconMultiAfter"],
                                            0, 0, 0.675f, 0.675f, ScreenManager.DefaultFont, "Select Stage"));
            buttons[2].setPosition(Convert.ToInt16(buttons[1].ButtonPosition.X), Convert.ToInt16(buttons[1].ButtonPosition.Y + buttons[1].ButtonHeight + 40));
            buttons[2].onClick += SelectStage_onClick;

            buttons.Add(new Button(ScreenManager.Input, ScreenManager.GameTextures["Button"],
                                            ScreenManager.GameTextures["ButtonShadow"],
                                            ScreenManager.GameTextures["IconHighscore"],
                                            ScreenManager.GameTextures["IconHighscoreAfter"],
                                            0, 0, 0.675f, 0.675f, ScreenManager.DefaultFont, "Toggle BGM"));
            buttons[3].setPosition(Convert.ToInt16(buttons[2].ButtonPosition.X), Convert.ToInt16(buttons[2].ButtonPosition.Y + buttons[2].ButtonHeight + 40));
            buttons[3].onClick += ToggleBGM_onClick;

            buttons.Add(new Button(ScreenManager.Input, ScreenManager.GameTextures["Button"],
                                            ScreenManager.GameTextures["ButtonShadow"],
                                            ScreenManager.GameTextures["IconQuit"],
                                            ScreenManager.GameTextures["IconQuitAfter"],
                                            0, 0, 0.675f, 0.675f, ScreenManager.DefaultFont, "Quit Game"));
            buttons[4].setPosition(Convert.ToInt16(buttons[3].ButtonPosition.X), Convert.ToInt16(buttons[3].ButtonPosition.Y + buttons[3].ButtonHeight + 40));
            buttons[4].onClick += Quit_onClick;
            // This must come after all five buttons are added, because buttonIndex may be 1 or
            // higher.
            buttons[buttonIndex].BtnState = GameButtonState.MouseOver;
            base.LoadContent();
        }

        /// <summary>
        /// Moves focus back to its default, gives the manager a fresh Player whose highscore list
        /// holds a single 0, and saves the player. It then enables Resume, clears any special
        /// screen, starts Stage 1 and restarts music if music is on.
        /// </summary>
        private void New_onClick(object sender, EventArgs e)
        {
            buttons[buttonIndex].BtnState = GameButtonState.Normal;
            if (ScreenManager.resumable) buttonIndex = 0;
            else buttonIndex = 1;
            buttons[buttonIndex].BtnState = GameButtonState.MouseOver;

            Player pl = new Player();
            pl.Highscore.Add(0);
            ScreenManager.Player1 = pl;
            ScreenManager.SaveFile();
            // A saved player now exists, so Resume becomes usable without rebuilding the buttons.
            buttons[0].disabled = false;
            ScreenManager.SpecialScreenState = SpecialScreen.None;
            ScreenManager.moveToScreen("Stage 1");
            ScreenManager.StopBGM();
            if (ScreenManager.onBGM) ScreenManager.PlayBGM();
        }

        private void Resume_onClick(object sender, EventArgs e)
        {
            // This guard blocks a disabled Resume whether the call comes from a mouse click or
            // from the confirm key.
            if (!buttons[0].disabled)
            {
                buttons[buttonIndex].BtnState = GameButtonState.Normal;
                buttonIndex = 0;
                buttons[buttonIndex].BtnState = GameButtonState.MouseOver;
                ScreenManager.SpecialScreenState = SpecialScreen.None;
                ScreenManager.StopBGM();
                if (ScreenManager.onBGM) ScreenManager.PlayBGM();
                // Resuming continues at the last completed level. For example, a LevelCompleted of
                // 3 sets CurrentLevel to 3 and moves to "Stage 3", a name registered in
                // Game.LoadContent.
                ScreenManager.Player1.CurrentLevel = ScreenManager.Player1.LevelCompleted;
                ScreenManager.moveToScreen("Stage " + ScreenManager.Player1.LevelCompleted);
            }
        }

        private void SelectStage_onClick(object sender, EventArgs e)
        {
            buttons[buttonIndex].BtnState = GameButtonState.Normal;
            if (ScreenManager.resumable) buttonIndex = 0;
            else buttonIndex = 1;
            buttons[buttonIndex].BtnState = GameButtonState.MouseOver;
            // Lock states are refreshed before the stage-select view is requested, so it reflects
            // the current player's progress.
            ScreenManager.CheckLockedStages();
            ScreenManager.SpecialScreenState = SpecialScreen.StageSelect;
        }

        private void ToggleBGM_onClick(object sender, EventArgs e)
        {
            ScreenManager.ToggleBGM();
        }

        private void Quit_onClick(object sender, EventArgs e)
        {
            Game.Exit();
        }

        public override void Update(GameTime gameTime)
        {
            // Moves focus to the next button on Down or Right from the keyboard, the D-pad or
            // either stick, for player one only.
            if (ScreenManager.Input.isButtonPressed(Buttons.DPadDown, PlayerIndex.One) || ScreenManager.Input.isButtonPressed(Buttons.DPadRight, PlayerIndex.One) ||
                ScreenManager.Input.isKeyPressed(Keys.Right) || ScreenManager.Input.isKeyPressed(Keys.Down) || 
                ScreenManager.Input.isLeftStickPushedDown(PlayerIndex.One) || ScreenManager.Input.isRightStickPushedDown(PlayerIndex.One))
            {

                buttons[buttonIndex].BtnState = GameButtonState.Normal;
                buttonIndex++;
                if (buttons[0].disabled) if (buttonIndex == 0) buttonIndex = 1;
                // Wraps past the last button. For example, index 4 becomes 5, which equals Count,
                // so focus returns to 0 if the game is resumable and to 1 otherwise.
                if (buttonIndex == buttons.Count)
                {
                    if (ScreenManager.resumable) buttonIndex = 0;
                    else buttonIndex = 1;
                }
                buttons[buttonIndex].BtnState = GameButtonState.MouseOver;
            }

            if (ScreenManager.Input.isButtonPressed(Buttons.DPadUp, PlayerIndex.One) || ScreenManager.Input.isButtonPressed(Buttons.DPadLeft, PlayerIndex.One) ||
               ScreenManager.Input.isKeyPressed(Keys.Left) || ScreenManager.Input.isKeyPressed(Keys.Up) || 
                ScreenManager.Input.isLeftStickPushedUp(PlayerIndex.One) || ScreenManager.Input.isRightStickPushedUp(PlayerIndex.One))
            {
                buttons[buttonIndex].BtnState = GameButtonState.Normal;
                buttonIndex--;
                // Moving up from New Game while Resume is disabled takes the index 1 → 0 → −1, and
                // the next line wraps it to the last button (4).
                if (buttons[0].disabled) if (buttonIndex == 0) buttonIndex--;
                if (buttonIndex < 0) buttonIndex = buttons.Count - 1;
                buttons[buttonIndex].BtnState = GameButtonState.MouseOver;
            }

            // A, Space or Enter confirms the focused button. Each case calls the handler
            // subscribed to that index's onClick.
            if (ScreenManager.Input.isButtonPressed(Buttons.A, PlayerIndex.One) || ScreenManager.Input.isKeyPressed(Keys.Space) || ScreenManager.Input.isKeyPressed(Keys.Enter))
            {
                switch (buttonIndex)
                {
                    case 1:
                        New_onClick(buttons[buttonIndex], EventArgs.Empty);
                        break;
                    case 0:
                        Resume_onClick(buttons[buttonIndex], EventArgs.Empty);
                        break;
                    case 2:
                        SelectStage_onClick(buttons[buttonIndex], EventArgs.Empty);
                        break;
                    case 3:
                        ToggleBGM_onClick(buttons[buttonIndex], EventArgs.Empty);
                        break;
                    case 4:
                        Quit_onClick(buttons[buttonIndex], EventArgs.Empty);
                        break;
                }
            }

            // The buttons still update every frame, so mouse clicks fire their handlers alongside
            // keyboard and gamepad confirms.
            for (int i = 0; i < buttons.Count; i++)
                buttons[i].Update(gameTime);

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime, SpriteBatch sb)
        {
            // Only the colour target is cleared. The Main texture is then drawn at the top-left,
            // with the buttons drawn over it in the same batch.
            ScreenManager.GraphicsDevice.Clear(ClearOptions.Target, Color.CornflowerBlue, 0, 0);
            sb.Begin();
            sb.Draw(ScreenManager.GameTextures["Main"], new Vector2(0, 0), Color.White);

            for (int i = 0; i < buttons.Count; i++)
                buttons[i].Draw(sb);
            sb.End();
            // The base draw runs after sb.End, outside this screen's batch.
            base.Draw(gameTime, sb);
        }
    }
}
