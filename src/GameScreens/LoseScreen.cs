/*
 * Shows the lose result for the current stage and offers two ways out: play the stage again or
 * return to the main menu. The screen draws a centred lose message, then a three-row table of the
 * stage goal, this attempt's score and the running total. Its buttons are created in LoadContent,
 * so Update and Draw depend on LoadContent having run. Update handles keyboard and gamepad
 * selection and activation, calling the same handlers as the buttons' onClick events. Each handler
 * leaves this screen by changing ScreenManager.SpecialScreenState after restoring background
 * music.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using Experiment_626.GameComponents;
using Experiment_626.ScreenManaging;

namespace Experiment_626.GameScreens
{
    public class LoseScreen : TopScreen
    {

        public string screenText;
        

        /// <summary>
        /// Order matters: index 0 is Play Again and index 1 is Main Menu, which the Escape shortcut
        /// and the confirm switch in Update rely on.
        /// </summary>
        private List<Button> buttons;

        public LoseScreen(Game game, ScreenManager manager)
            : base(game, ref manager)
        {
            // Only the empty list is made here; the buttons need textures and fonts from
            // ScreenManager, so they are added in LoadContent.
            buttons = new List<Button>();
        }
        public override void Initialize()
        {

            base.Initialize();
        }

        public override void LoadContent()
        {
            // The 0, 0 position is replaced right away by setPosition, once ButtonWidth is known
            // for the 0.675 scale.
            buttons.Add(new Button(ScreenManager.Input,
                                    ScreenManager.GameTextures["Button"],
                                    ScreenManager.GameTextures["ButtonShadow"],
                                    ScreenManager.GameTextures["IconNew"],
                                    ScreenManager.GameTextures["IconNewAfter"],
                                    0, 0,
                                    0.675f, 0.675f,
                                    ScreenManager.DefaultFont,
                                    "Play Again"));
            // The two buttons sit 80 pixels apart around the centre. For a 1280-wide viewport and
            // a ButtonWidth of 200, Play Again starts at 640 - 200 - 40 = 400 and Main Menu at 640
            // + 40 = 680.
            buttons[0].setPosition(Game.GraphicsDevice.Viewport.Width / 2 -
                buttons[0].ButtonWidth - 40, 700);
            buttons[0].onClick += new EventHandler(AgainButton_onClick);

            buttons.Add(new Button(ScreenManager.Input,
                                    ScreenManager.GameTextures["Button"],
                                    ScreenManager.GameTextures["ButtonShadow"],
                                    ScreenManager.GameTextures["IconMenu"],
                                    ScreenManager.GameTextures["IconMenuAfter"],
                                    0, 0,
                                    0.675f, 0.675f,
                                    ScreenManager.DefaultFont,
                                    "Main Menu"));
            buttons[1].setPosition(Game.GraphicsDevice.Viewport.Width / 2 + 40, 700);
            buttons[1].onClick += new EventHandler(MenuButton_onClick);

            // Highlights the currently selected button so keyboard and gamepad users can see the
            // selection. buttonIndex must be 0 or 1 here, or the indexer throws.
            buttons[buttonIndex].BtnState = GameButtonState.MouseOver;
            base.LoadContent();
        }

        private void MenuButton_onClick(object sender, EventArgs e)
        {
            // Moves the highlight back to Play Again, so the next time this screen appears the
            // first button is selected.
            buttons[buttonIndex].BtnState = GameButtonState.Normal;
            buttonIndex = 0;
            buttons[buttonIndex].BtnState = GameButtonState.MouseOver;
            
            // Resets the stage the player is leaving. On Stage6, for example, ResetPassive builds
            // a new physics world and reloads the stage.
            ScreenManager.CurrentScreen.ResetPassive();
            ScreenManager.CheckLockedStages();
            ScreenManager.RestoreBGMVolume();
            if (ScreenManager.onBGM) ScreenManager.PlayBGM();
            ScreenManager.SpecialScreenState = SpecialScreen.Menu;
        }

        /// <summary>
        /// Unlike the Main Menu handler, this one leaves buttonIndex and the highlight as they are.
        /// </summary>
        private void AgainButton_onClick(object sender, EventArgs e)
        {
            ScreenManager.CurrentScreen.ResetActive();
            ScreenManager.RestoreBGMVolume();
            // Play Again, like Main Menu, resumes music only if music is switched on.
            if (ScreenManager.onBGM) ScreenManager.PlayBGM();
            // Clearing the special screen state hands control back to the stage that was just
            // reset.
            ScreenManager.SpecialScreenState = SpecialScreen.None;
        }

        public override void Update(GameTime gameTime)
        {
            // Escape or gamepad B acts as a shortcut for Main Menu, whichever button is
            // highlighted.
            if (ScreenManager.Input.isKeyPressed(Keys.Escape) 
                || ScreenManager.Input.isButtonPressed(Buttons.B, PlayerIndex.One))
                MenuButton_onClick(buttons[1], EventArgs.Empty);

            // Down and right both move to the next button. Past the end the index wraps: from 1,
            // adding 1 gives 2, which is greater than Count - 1 = 1, so it becomes 0.
            if (ScreenManager.Input.isButtonPressed(Buttons.DPadDown, PlayerIndex.One)
                || ScreenManager.Input.isButtonPressed(Buttons.DPadRight, PlayerIndex.One)
                || ScreenManager.Input.isKeyPressed(Keys.Right)
                || ScreenManager.Input.isKeyPressed(Keys.Down)
                || ScreenManager.Input.isLeftStickPushedRight(PlayerIndex.One)
                || ScreenManager.Input.isRightStickPushedRight(PlayerIndex.One))
            {
                buttons[buttonIndex].BtnState = GameButtonState.Normal;
                buttonIndex += 1;

                if (buttonIndex > buttons.Count - 1)
                    buttonIndex = 0;
                buttons[buttonIndex].BtnState = GameButtonState.MouseOver;
            }
            // Up and left move back, wrapping the other way: from 0 the index becomes -1 and is
            // set to Count - 1 = 1.
            if (ScreenManager.Input.isButtonPressed(Buttons.DPadUp, PlayerIndex.One)
                || ScreenManager.Input.isButtonPressed(Buttons.DPadLeft, PlayerIndex.One)
                || ScreenManager.Input.isKeyPressed(Keys.Left)
                || ScreenManager.Input.isKeyPressed(Keys.Up)
                || ScreenManager.Input.isLeftStickPushedLeft(PlayerIndex.One)
                || ScreenManager.Input.isRightStickPushedLeft(PlayerIndex.One))
            {
                buttons[buttonIndex].BtnState = GameButtonState.Normal;
                buttonIndex -= 1;

                if (buttonIndex < 0)
                    buttonIndex = buttons.Count - 1;
                buttons[buttonIndex].BtnState = GameButtonState.MouseOver;
            }
            if (ScreenManager.Input.isButtonPressed(Buttons.A, PlayerIndex.One)
                || ScreenManager.Input.isKeyPressed(Keys.Space) 
                || ScreenManager.Input.isKeyPressed(Keys.Enter))
            {
                // Dispatches on the highlighted index. Any index other than 0 or 1 does nothing.
                switch (buttonIndex)
                {
                    case 0:
                        AgainButton_onClick(buttons[buttonIndex], EventArgs.Empty);
                        break;
                    case 1:
                        MenuButton_onClick(buttons[buttonIndex], EventArgs.Empty);
                        break;
                }
            }
            // Each button runs its own per-frame update after the highlight may have changed
            // above.
            for (int i = 0; i < buttons.Count; i++)
                buttons[i].Update(gameTime);
            base.Update(gameTime);
        }
        public override void Draw(GameTime gameTime, SpriteBatch sb)
        {
            sb.Begin();

            // Centres the lose message horizontally by subtracting half its measured width from
            // the viewport centre, 200 pixels from the top.
            ScreenManager.FontEffect.Draw(sb, 
                new Vector2(Game.GraphicsDevice.Viewport.Width / 2 -
                ScreenManager.BigFont.MeasureString(ScreenManager.loseMessage).X / 2,200),
                ScreenManager.BigFont, 2, Color.Orange, Color.Black, 1f, 1f, ScreenManager.loseMessage);

            // Labels start at centre minus the width of the longest label, "Total Score", minus
            // 10, so all three labels share one left edge. Values start at centre plus 10. Rows
            // begin at 250 plus the BigFont line height plus 20. If BigFont is 60 tall and
            // DefaultFont is 30, the rows fall at y 330, 380 and 430, 50 pixels apart.
            ScreenManager.FontEffect.Draw(sb, 
                new Vector2(Game.GraphicsDevice.Viewport.Width / 2 - 
                ScreenManager.DefaultFont.MeasureString("Total Score").X-10,
                250 + ScreenManager.BigFont.MeasureString("A").Y + 20), 
                ScreenManager.DefaultFont, 2, Color.Orange, Color.Black, 1f, 1f, "Goal");

            ScreenManager.FontEffect.Draw(sb, 
                new Vector2(Game.GraphicsDevice.Viewport.Width / 2 + 10,
                250 + ScreenManager.BigFont.MeasureString("A").Y + 20),
                ScreenManager.DefaultFont, 2, Color.Orange, Color.Black, 1f, 1f, 
                ScreenManager.CurrentScreen.goalScore.ToString());

            ScreenManager.FontEffect.Draw(sb, 
                new Vector2(Game.GraphicsDevice.Viewport.Width / 2 - 
                ScreenManager.DefaultFont.MeasureString("Total Score").X - 10,
                250 + ScreenManager.BigFont.MeasureString("A").Y + ScreenManager.DefaultFont.MeasureString("A").Y + 40),
                ScreenManager.DefaultFont, 2, Color.Orange, Color.Black, 1f, 1f, "Your Score");

            ScreenManager.FontEffect.Draw(sb, 
                new Vector2(Game.GraphicsDevice.Viewport.Width / 2 + 10,
                250 + ScreenManager.BigFont.MeasureString("A").Y + ScreenManager.DefaultFont.MeasureString("A").Y + 40),
                ScreenManager.DefaultFont, 2, Color.Orange, Color.Black, 1f, 1f, 
                ScreenManager.Player1.TempScore.ToString());

            ScreenManager.FontEffect.Draw(sb,
                new Vector2(Game.GraphicsDevice.Viewport.Width / 2 - 
                ScreenManager.DefaultFont.MeasureString("Total Score").X - 10,
                250 + ScreenManager.BigFont.MeasureString("A").Y + ScreenManager.DefaultFont.MeasureString("A").Y * 2 + 60),
                ScreenManager.DefaultFont, 2, Color.Orange, Color.Black, 1f, 1f, "Total Score");

            // The total is computed at draw time as PlayerScore plus TempScore. This screen does
            // not change either value.
            ScreenManager.FontEffect.Draw(sb,
                new Vector2(Game.GraphicsDevice.Viewport.Width / 2 + 10,
                250 + ScreenManager.BigFont.MeasureString("A").Y + ScreenManager.DefaultFont.MeasureString("A").Y * 2 + 60),
                ScreenManager.DefaultFont, 2, Color.Orange, Color.Black, 1f, 1f, 
                (ScreenManager.Player1.PlayerScore + ScreenManager.Player1.TempScore).ToString());

            for (int i = 0; i < buttons.Count; i++)
                buttons[i].Draw(sb);

            sb.End();
            base.Draw(gameTime, sb);
        }
    }
}
