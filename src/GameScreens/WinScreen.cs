/*
 * Runs the screen shown after a stage is won. It builds three buttons: Next Stage, Play Again and
 * Main Menu. The player can move a highlight across them with the keyboard, the D-pad or a stick,
 * or click them with the mouse through each button's onClick event. Each handler resets the
 * current stage screen, restores and restarts the background music and sets
 * ScreenManager.SpecialScreenState, which decides what is shown next. Draw prints the goal, stage
 * score and total score, and it shows a spinning star when the stage score reaches the stored high
 * score.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Experiment_626.GameComponents;
using Experiment_626.ScreenManaging;

namespace Experiment_626.GameScreens
{
    public class WinScreen : TopScreen
    {
        #region Fields

        const string screenText = "Congratulations, You Win";
        readonly Color fontColor;
        /// <summary>
        /// The order is Next at 0, Play Again at 1 and Menu at 2. The switch in Update maps indexes
        /// to handlers by this order.
        /// </summary>
        List<Button> buttons;
        /// <summary>
        /// Grows by the elapsed seconds each update, so the star turns about one radian per second.
        /// </summary>
        float starRotation = 0;

        #endregion

        #region Constructors

        public WinScreen(Game game, ScreenManager manager)
            : base(game, ref manager)
        {
            buttons = new List<Button>();
            fontColor = Color.Orange;
        }

        #endregion

        #region Business Logic

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void LoadContent()
        {
            //*****Next Button*****
            buttons.Add(new Button(
                ScreenManager.Input,

                ScreenManager.GameTextures["Button"],
                ScreenManager.GameTextures["ButtonShadow"],
                ScreenManager.GameTextures["IconNew"],
                ScreenManager.GameTextures["IconNewAfter"],
                0, 0, .675f, .675f,
                ScreenManager.DefaultFont,
                "Next Stage"
                ));
            // Places Next so that its right edge sits 40 px left of the centre. On a 1280-wide
            // viewport with a button width W, x is 640 - W - 40.
            buttons[0].setPosition(
                Game.GraphicsDevice.Viewport.Width / 2 - buttons[0].ButtonWidth - 40,
                600);
            buttons[0].onClick += new EventHandler(NextButton_onClick);
            //*****Restart Button*****
            buttons.Add(new Button(
                ScreenManager.Input,

                ScreenManager.GameTextures["Button"],
                ScreenManager.GameTextures["ButtonShadow"],
                ScreenManager.GameTextures["IconChallenge"],
                ScreenManager.GameTextures["IconChallengeAfter"],
                0, 0, .675f, .675f,
                ScreenManager.DefaultFont,
                "Play Again"
                ));
            // Play Again starts 40 px right of the centre, which leaves an 80 px gap between the
            // two top buttons.
            buttons[1].setPosition(
                Game.GraphicsDevice.Viewport.Width / 2 + 40,
                600);
            buttons[1].onClick += new EventHandler(RestartButton_onClick);
            //*****Menu Button*****
            buttons.Add(new Button(
                ScreenManager.Input,

                ScreenManager.GameTextures["Button"],
                ScreenManager.GameTextures["ButtonShadow"],
                ScreenManager.GameTextures["IconMenu"],
                ScreenManager.GameTextures["IconMenuAfter"],
                0, 0, .675f, .675f,
                ScreenManager.DefaultFont,
                "Main Menu"
                ));
            // Centres Menu below the top row, 40 px under it. It uses buttons[0]'s size, which
            // works because all three buttons share the same textures and scale.
            buttons[2].setPosition(
                Game.GraphicsDevice.Viewport.Width / 2 - buttons[0].ButtonWidth / 2,
                600 + buttons[0].ButtonHeight + 40);
            buttons[2].onClick += new EventHandler(MenuButton_onClick);

            // Highlights the button at the inherited buttonIndex, so keyboard and gamepad users
            // start with a selection.
            buttons[buttonIndex].BtnState = GameButtonState.MouseOver;

            base.LoadContent();
        }

        private void MenuButton_onClick(object sender, EventArgs e)
        {
            // Moves the highlight back to Next, so the screen opens on Next the next time it is
            // shown.
            buttons[buttonIndex].BtnState = GameButtonState.Normal;
            buttonIndex = 0;
            buttons[buttonIndex].BtnState = GameButtonState.MouseOver;

            ScreenManager.CurrentScreen.ResetPassive();
            // Runs before the menu opens, so the stage list reflects the win just recorded.
            ScreenManager.CheckLockedStages();

            ScreenManager.RestoreBGMVolume();
            if (ScreenManager.onBGM) ScreenManager.PlayBGM();
            ScreenManager.SpecialScreenState = SpecialScreen.Menu;
        }

        private void RestartButton_onClick(object sender, EventArgs e)
        {
            buttons[buttonIndex].BtnState = GameButtonState.Normal;
            buttonIndex = 0;
            buttons[buttonIndex].BtnState = GameButtonState.MouseOver;

            // Restart calls ResetActive where the other two handlers call ResetPassive.
            ScreenManager.CurrentScreen.ResetActive();

            ScreenManager.RestoreBGMVolume();
            if (ScreenManager.onBGM) ScreenManager.PlayBGM();
            // Steps CurrentLevel back by one only when it equals LevelCompleted. For example, 3
            // and 3 become 2; when the values differ, CurrentLevel is left unchanged.
            if (ScreenManager.Player1.CurrentLevel == ScreenManager.Player1.LevelCompleted)
            {
                ScreenManager.Player1.CurrentLevel--;
            }
            ScreenManager.SpecialScreenState = SpecialScreen.None;
        }

        /// <summary>
        /// Unlike the other two handlers, this one leaves buttonIndex and the highlight as they
        /// are.
        /// </summary>
        private void NextButton_onClick(object sender, EventArgs e)
        {
            ScreenManager.CurrentScreen.ResetPassive();

            ScreenManager.RestoreBGMVolume();
            if (ScreenManager.onBGM) ScreenManager.PlayBGM();
            // A stage won before did not advance CurrentLevel in DoWin, so it is advanced here to
            // the stage that opens next.
            if (ScreenManager.Player1.CurrentLevel != ScreenManager.Player1.LevelCompleted)
                ScreenManager.Player1.CurrentLevel++;
            // Reads nextScreenName after ResetPassive; the current screen supplies the
            // destination. SpecialScreenState is cleared first, so a destination that is no stage
            // can open the menu.
            ScreenManager.SpecialScreenState = SpecialScreen.None;
            ScreenManager.moveToScreen(ScreenManager.CurrentScreen.nextScreenName);
        }

        public override void Update(GameTime gameTime)
        {
            // Escape or gamepad B acts like the Menu button.
            if (ScreenManager.Input.isKeyPressed(Keys.Escape)
                || ScreenManager.Input.isButtonPressed(Buttons.B, PlayerIndex.One))
            {
                MenuButton_onClick(buttons[1], EventArgs.Empty);
            }

            // Moves the selection forward and wraps around. From index 2 it goes to 3, which is
            // past the end, and resets to 0.
            if (ScreenManager.Input.isButtonPressed(Buttons.DPadRight, PlayerIndex.One)
                || ScreenManager.Input.isButtonPressed(Buttons.DPadDown, PlayerIndex.One)
                || ScreenManager.Input.isKeyPressed(Keys.Right)
                || ScreenManager.Input.isKeyPressed(Keys.Down)
                || ScreenManager.Input.isLeftStickPushedRight(PlayerIndex.One)
                || ScreenManager.Input.isRightStickPushedRight(PlayerIndex.One))
            {
                buttons[buttonIndex].BtnState = GameButtonState.Normal;
                buttonIndex++;
                if (buttonIndex > buttons.Count - 1) buttonIndex = 0;
                buttons[buttonIndex].BtnState = GameButtonState.MouseOver;
            }
            // Moves the selection backward and wraps around. From index 0 it goes to -1 and resets
            // to 2.
            if (ScreenManager.Input.isButtonPressed(Buttons.DPadLeft, PlayerIndex.One)
                || ScreenManager.Input.isButtonPressed(Buttons.DPadUp, PlayerIndex.One)
                || ScreenManager.Input.isKeyPressed(Keys.Left)
                || ScreenManager.Input.isKeyPressed(Keys.Up)
                || ScreenManager.Input.isLeftStickPushedLeft(PlayerIndex.One)
                || ScreenManager.Input.isRightStickPushedLeft(PlayerIndex.One))
            {
                buttons[buttonIndex].BtnState = GameButtonState.Normal;
                buttonIndex--;
                if (buttonIndex < 0) buttonIndex = buttons.Count - 1;
                buttons[buttonIndex].BtnState = GameButtonState.MouseOver;
            }
            // Space, Enter or A runs the handler of the highlighted button.
            if (ScreenManager.Input.isButtonPressed(Buttons.A, PlayerIndex.One)
               || ScreenManager.Input.isKeyPressed(Keys.Space)
               || ScreenManager.Input.isKeyPressed(Keys.Enter))
            {
                switch (buttonIndex)
                {
                    case 0:
                        NextButton_onClick(buttons[buttonIndex], EventArgs.Empty);
                        break;
                    case 1:
                        RestartButton_onClick(buttons[buttonIndex], EventArgs.Empty);
                        break;
                    case 2:
                        MenuButton_onClick(buttons[buttonIndex], EventArgs.Empty);
                        break;
                }
            }

            for (int i = 0; i < buttons.Count; i++)
            {
                // Each button's own Update handles mouse hover and clicks and raises onClick.
                buttons[i].Update(gameTime);
            }
            // Milliseconds is the sub-second part of the elapsed time. A 16 ms frame adds 0.016
            // radians.
            starRotation += gameTime.ElapsedGameTime.Milliseconds / 1000f;

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime, SpriteBatch sb)
        {
            sb.Begin();
            ScreenManager.FontEffect.Draw(sb,
                new Vector2(
                    Game.GraphicsDevice.Viewport.Width / 2 - ScreenManager.BigFont.MeasureString(screenText).X / 2,
                    150),
                    ScreenManager.BigFont,
                    2,
                    Color.Orange,
                    Color.Black,
                    1f,
                    1f,
                    screenText);
            // Labels start at the centre minus the width of "Total Score" minus 10 px, so the
            // widest label ends 10 px left of the centre. Values start 10 px right of the centre.
            // Each row sits one DefaultFont line height plus 20 px below the one above.
            ScreenManager.FontEffect.Draw(sb,
                new Vector2(
                    Game.GraphicsDevice.Viewport.Width / 2 - ScreenManager.DefaultFont.MeasureString("Total Score").X - 10,
                    170 + ScreenManager.BigFont.MeasureString("A").Y + 20),
                    ScreenManager.DefaultFont,
                    2,
                    Color.Orange,
                    Color.Black,
                    1f,
                    1f,
                    "Goal");
            ScreenManager.FontEffect.Draw(sb,
                new Vector2(
                    Game.GraphicsDevice.Viewport.Width / 2 + 10,
                    170 + ScreenManager.BigFont.MeasureString("A").Y + 20),
                    ScreenManager.DefaultFont,
                    2,
                    Color.Orange,
                    Color.Black,
                    1f,
                    1f,
                    ScreenManager.CurrentScreen.goalScore.ToString());

            ScreenManager.FontEffect.Draw(sb,
                new Vector2(
                    Game.GraphicsDevice.Viewport.Width / 2 - ScreenManager.DefaultFont.MeasureString("Total Score").X - 10,
                    170 + ScreenManager.BigFont.MeasureString("A").Y + ScreenManager.DefaultFont.MeasureString("A").Y + 40),
                    ScreenManager.DefaultFont,
                    2,
                    Color.Orange,
                    Color.Black,
                    1f,
                    1f,
                    "Your Score");
            ScreenManager.FontEffect.Draw(sb,
                new Vector2(
                    Game.GraphicsDevice.Viewport.Width / 2 + 10,
                    170 + ScreenManager.BigFont.MeasureString("A").Y + ScreenManager.DefaultFont.MeasureString("A").Y + 40),
                    ScreenManager.DefaultFont,
                    2,
                    Color.Orange,
                    Color.Black,
                    1f,
                    1f,
                    ScreenManager.Player1.TempScore.ToString());

            ScreenManager.FontEffect.Draw(sb,
                new Vector2(
                    Game.GraphicsDevice.Viewport.Width / 2 - ScreenManager.DefaultFont.MeasureString("Total Score").X - 10,
                    170 + ScreenManager.BigFont.MeasureString("A").Y + ScreenManager.DefaultFont.MeasureString("A").Y * 2 + 60),
                    ScreenManager.DefaultFont,
                    2,
                    Color.Orange,
                    Color.Black,
                    1f,
                    1f,
                    "Total Score");
            ScreenManager.FontEffect.Draw(sb,
                new Vector2(
                    Game.GraphicsDevice.Viewport.Width / 2 + 10,
                    170 + ScreenManager.BigFont.MeasureString("A").Y + ScreenManager.DefaultFont.MeasureString("A").Y * 2 + 60),
                    ScreenManager.DefaultFont,
                    2,
                    Color.Orange,
                    Color.Black,
                    1f,
                    1f,
                    ScreenManager.Player1.PlayerScore.ToString());

            // CurrentLevel is raised here and lowered again at the end of the block. The net index
            // read is the original CurrentLevel - 1. For example, with CurrentLevel 3 it reads
            // Highscore[2]. The two steps must stay paired, or CurrentLevel would drift on every
            // Draw.
            ScreenManager.Player1.CurrentLevel++;
            if (!(ScreenManager.Player1.Highscore[ScreenManager.Player1.CurrentLevel - 2] > ScreenManager.Player1.TempScore))
            {
                // The star is drawn when TempScore is at least the stored high score, so a tie
                // counts. It is drawn at a fixed point, spins about its centre and is shown at a
                // quarter of its size.
                sb.Draw(ScreenManager.GameTextures["Star"],
                    new Vector2(1150, 430),
                    null, Color.White,
                    starRotation,
                    new Vector2(ScreenManager.GameTextures["Star"].Width / 2, ScreenManager.GameTextures["Star"].Height / 2),
                    0.25f,
                    SpriteEffects.None, 0);
            }
            ScreenManager.Player1.CurrentLevel--;

            for (int i = 0; i < buttons.Count; i++)
            {
                // The buttons are drawn inside the same Begin/End batch, above the text.
                buttons[i].Draw(sb);
            }
            sb.End();

            base.Draw(gameTime, sb);
        }

        #endregion
    }
}
