/*
 * Shows the stage grid for every chapter side by side, one viewport width apart, and lets the
 * player pick an unlocked stage by mouse, keyboard or gamepad. LoadContent builds the buttons,
 * locks or unlocks them from the player's completed level count and lays them out. Update moves a
 * single highlight through the current chapter's stages and starts chapter slides, while Draw
 * carries each slide out step by step before drawing all chapters. A chosen stage sets the
 * player's current level to its overall number and switches to the screen named after it.
 * chapterIndex and buttonIndex are shared by all handlers and must always index an existing
 * button.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Experiment_626.GameComponents;
using Experiment_626.ScreenManaging;
using FarseerPhysics.Dynamics;

namespace Experiment_626.GameScreens
{
    public class StageSelect : TopScreen
    {
        private Color fontColor;
        /// <summary>
        /// Indexed [chapter, stage within chapter]; a stage's overall level number is chapter *
        /// stagePerChap + stage + 1.
        /// </summary>
        private StageButton[,] buttons;
        private StageButton nextButton;
        private StageButton backButton;
		
		/// <summary>
		/// Pixel gaps kept between the grid and the top and bottom screen edges (row) and the left
		/// and right edges (column).
		/// </summary>
		private int screenRowMargin = 100;
		private int screenColumnMargin = 150;
		
		private int stagePerChap;
		private int totalChap;
		/// <summary>
		/// Pixels the chapters have slid so far in the current transition; transitionSpeed is the
		/// most added in one frame.
		/// </summary>
		private int movedPosition = 0;
		private int transitionSpeed = 40;
		
		private int buttonRow;
		private int buttonColumn;
		private int buttonRowMargin;
		private int buttonColumnMargin;
		
		private int chapterIndex;
		
        private bool isLeft;
		
        public StageSelect(Game game, ScreenManager manager, int stagePerChap, int totalChap) :
            base(game, ref manager)
        {
			this.stagePerChap = stagePerChap;
			this.totalChap = totalChap;
			buttons = new StageButton[totalChap, stagePerChap];
            fontColor = Color.Orange;
			chapterIndex = 0;
			buttonIndex = 0;
			
			buttonColumn = 4;
			// Rows are stagePerChap / buttonColumn rounded up: 10 stages in 4 columns give 10 / 4
			// + 1 = 3 rows, while 8 stages give exactly 2.
			buttonRow = stagePerChap % buttonColumn > 0 ? stagePerChap / buttonColumn + 1 : stagePerChap / buttonColumn;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void LoadContent()
        {
			// Every chapter gets a full set of buttons at (0, 0) with a placeholder score.
			// Positions come later from setButtonsPosition, and captions, scores and locks from
			// LoadStages.
			for (int i = 0; i < totalChap; i++)
				for (int j = 0; j < stagePerChap; j++)
				{
					buttons[i, j] = new StageButton(ScreenManager.Input, ScreenManager.GameTextures["Button"], 
						ScreenManager.GameTextures["ButtonShadow"], 0, 0, .4f, 1.0f, ScreenManager.DefaultFont,
						"Stage " + (j + 1), "0");
					buttons[i, j].onClick += new System.EventHandler(this.StageSelect_onClick);
				}
					
			backButton = new StageButton(ScreenManager.Input, ScreenManager.GameTextures["BackIcon"], 
						ScreenManager.GameTextures["BackIcon"], 50, ScreenManager.GraphicsDevice.Viewport.Height - 300, 
						1.0f, 1.0f, ScreenManager.DefaultFont, "", "");
			backButton.onClick += new System.EventHandler(this.Back_onClick);
			nextButton = new StageButton(ScreenManager.Input, ScreenManager.GameTextures["NextIcon"], 
						ScreenManager.GameTextures["NextIcon"], ScreenManager.GraphicsDevice.Viewport.Width - 400, 
						ScreenManager.GraphicsDevice.Viewport.Height - 300, 1.0f, 1.0f, ScreenManager.DefaultFont, "", "");
			nextButton.onClick += new System.EventHandler(this.Next_onClick);
			
            // Lock states are set before layout, and the first stage of chapter 0 is highlighted
            // last, so keyboard and gamepad navigation start from a placed, visible button.
            LoadStages();
			setButtonsPosition();
			buttons[chapterIndex, buttonIndex].BtnState = GameButtonState.MouseOver;
            base.LoadContent();
        }
		
		/// <summary>
		/// A stage is unlocked when its overall zero-based index is below Player1.LevelCompleted,
		/// so unlocked stages always form a prefix. With 10 stages per chapter and 12 completed,
		/// all of chapter 0 and stages 1 and 2 of chapter 1 are open. Unlocked buttons show that
		/// stage's Player1.Highscore entry as their second caption.
		/// </summary>
		public void LoadStages()
		{
			for (int i = 0; i < totalChap; i++)
				for (int j = 0; j < stagePerChap; j++)
				{
					if (j + i * stagePerChap < ScreenManager.Player1.LevelCompleted)
					{
						buttons[i, j].locked = false;
						buttons[i, j].btnCaption = "Stage " + (j + 1);
						buttons[i, j].btnCaption2 = ScreenManager.Player1.Highscore[i * stagePerChap + j].ToString();
						buttons[i, j].setPosition(buttons[i, j].ButtonPosition);
					} else {
						buttons[i, j].locked = true;
						buttons[i, j].CheckUnlock();
					}
				}
		}
        
		private void StageSelect_onClick(object sender, System.EventArgs e)
		{
			// The chosen index is saved before the highlight resets to the first stage, so the
			// level number uses the pressed button, not index 0. A click passes the clicked
			// button, the keyboard and gamepad the highlighted one; a locked stage is not played.
			int clickedIndex = buttonIndex;
			for (int i = 0; i < stagePerChap; i++)
				if (buttons[chapterIndex, i] == sender) clickedIndex = i;
			buttons[chapterIndex, clickedIndex].BtnState = GameButtonState.Normal;
			if (buttons[chapterIndex, clickedIndex].locked) return;
            buttons[chapterIndex, buttonIndex].BtnState = GameButtonState.Normal;
			buttonIndex = 0;
		
            buttons[chapterIndex, buttonIndex].BtnState = GameButtonState.MouseOver;
			ScreenManager.Player1.CurrentLevel = chapterIndex * stagePerChap + clickedIndex + 1;
            ScreenManager.StopBGM();
            if (ScreenManager.onBGM) ScreenManager.PlayBGM();
            ScreenManager.SpecialScreenState = SpecialScreen.None;
			ScreenManager.moveToScreen("Stage " + ScreenManager.Player1.CurrentLevel);
		}
		
		public void setButtonsPosition()
		{
			// The width left after both screen margins and four buttons is split into buttonColumn
			// - 1 gaps. For example, a 1920-wide viewport with 300-wide buttons gives (1920 - 300
			// - 1200) / 3 = 140. Rows are spaced the same way over the height.
			buttonColumnMargin = (ScreenManager.GraphicsDevice.Viewport.Width - screenColumnMargin * 2 - buttons[0, 0].ButtonWidth * buttonColumn) / (buttonColumn - 1);
			buttonRowMargin = (ScreenManager.GraphicsDevice.Viewport.Height - screenRowMargin * 2 - buttons[0, 0].ButtonHeight * buttonRow) / (buttonRow - 1);
			
			int lessLineButtonNumber = stagePerChap % buttonColumn;
			
			for (int i = 0; i < totalChap; i++)
			{
				// Each chapter's grid starts one viewport width further right, so only chapter 0
				// is on screen until a slide moves them.
				buttons[i, 0].setPosition(screenColumnMargin + ScreenManager.GraphicsDevice.Viewport.Width * i, screenRowMargin);
				for (int j = 1; j < buttonColumn; j++)
				{
					buttons[i, j].setPosition(buttons[i, j - 1].ButtonPosition + new Vector2(buttons[0, 0].ButtonWidth + buttonColumnMargin, 0));
				}
				
				// Each later button goes one button height plus the row gap below the button
				// buttonColumn places earlier, which is the one directly above it.
				for (int j = buttonColumn; j < stagePerChap; j++)
				{
					buttons[i, j].setPosition(buttons[i, j - buttonColumn].ButtonPosition + new Vector2(0, buttons[0, 0].ButtonHeight + buttonRowMargin));
				}
			}
			// A short last row is re-centred. With 2 leftover buttons, start is half the width not
			// taken by 2 buttons and 1 gap, and the row's Y is one row below the button above its
			// first slot.
			if (lessLineButtonNumber > 0)
			{
				int start;
				start = (ScreenManager.GraphicsDevice.Viewport.Width - buttons[0, 0].ButtonWidth * lessLineButtonNumber - buttonColumnMargin * (lessLineButtonNumber - 1)) / 2;
				for (int i = 0; i < totalChap; i++)
				{
					buttons[i, stagePerChap - lessLineButtonNumber].setPosition(new Vector2(start + i * ScreenManager.GraphicsDevice.Viewport.Width
					, buttons[i, stagePerChap - lessLineButtonNumber - buttonColumn].ButtonPosition.Y + buttons[0, 0].ButtonHeight + buttonRowMargin));
					for (int j = stagePerChap - lessLineButtonNumber + 1; j < stagePerChap; j++)
					{
						buttons[i, j].setPosition(buttons[i, j - 1].ButtonPosition + new Vector2(buttons[0, 0].ButtonWidth + buttonColumnMargin, 0));
					}
				}
			}
		}
		
        /// <summary>
        /// This only starts a slide toward the next chapter, with the buttons moving left, and the
        /// last chapter ignores it. chapterIndex changes in Draw once the slide ends.
        /// </summary>
        private void Next_onClick(object sender, System.EventArgs e)
        {
            if (chapterIndex < totalChap - 1)
            {
                isTransitioning = true;
                isLeft = true;
            }
        }

        /// <summary>
        /// Mirrors Next_onClick: the buttons slide right toward the previous chapter unless chapter
        /// 0 is already shown.
        /// </summary>
        private void Back_onClick(object sender, System.EventArgs e)
        {
            if (chapterIndex > 0)
            {
                isTransitioning = true;
                isLeft = false;
            }
        }

		/// <summary>
		/// Returns to chapter 0, stage 0 and lays the grid out again from scratch, which also
		/// undoes any chapter offset left by slides. It then hands over to the menu with background
		/// track 2.
		/// </summary>
		private void Menu_onClick(object sender, System.EventArgs e)
		{
			buttons[chapterIndex, buttonIndex].BtnState = GameButtonState.Normal;
			buttonIndex = 0;
			chapterIndex = 0;
			setButtonsPosition();
			buttons[chapterIndex, buttonIndex].BtnState = GameButtonState.MouseOver;
            if (ScreenManager.onBGM) ScreenManager.PlayBGM(2);
            ScreenManager.SpecialScreenState = SpecialScreen.Menu;
		}
		
        public override void Update(GameTime gameTime)
        {
            ///----------------
            /// input: back
            ///----------------
            if (ScreenManager.Input.isKeyPressed(Keys.Escape) || ScreenManager.Input.isButtonPressed(Buttons.B, PlayerIndex.One) || ScreenManager.Input.isButtonPressed(Buttons.Back, PlayerIndex.One))
                    Menu_onClick(null, System.EventArgs.Empty);
                    
            ///----------------
            /// input: next stage
            ///----------------
            if (ScreenManager.Input.isButtonPressed(Buttons.DPadDown, PlayerIndex.One) ||
            ScreenManager.Input.isButtonPressed(Buttons.DPadRight, PlayerIndex.One) ||
            ScreenManager.Input.isKeyPressed(Keys.Right) ||
            ScreenManager.Input.isKeyPressed(Keys.Down) ||
            ScreenManager.Input.isKeyPressed(Keys.S) ||
            ScreenManager.Input.isKeyPressed(Keys.D) || ScreenManager.Input.isLeftStickPushedRight(PlayerIndex.One) || ScreenManager.Input.isRightStickPushedRight(PlayerIndex.One))
            {
                // Moves the highlight forward and wraps at the chapter's end. Because unlocked
                // stages form a prefix, landing on a locked one means the unlocked stages are used
                // up, so the highlight also wraps to stage 0.
                buttons[chapterIndex, buttonIndex].BtnState = GameButtonState.Normal;
                buttonIndex++;
                if (buttonIndex >= stagePerChap)
                    buttonIndex = 0;
                if (buttons[chapterIndex, buttonIndex].locked) 
                    buttonIndex = 0;
                buttons[chapterIndex, buttonIndex].BtnState = GameButtonState.MouseOver;
            }
            ///----------------
            /// input: next chapter
            ///----------------
            if (ScreenManager.Input.isKeyPressed(Keys.E) ||
            ScreenManager.Input.isButtonPressed(Buttons.RightShoulder, PlayerIndex.One))
            {
                Next_onClick(null, System.EventArgs.Empty);
            }
            
            ///------------------
            /// input: previous chapter
            ///-------------------
            if (ScreenManager.Input.isKeyPressed(Keys.Q) ||
            ScreenManager.Input.isButtonPressed(Buttons.LeftShoulder, PlayerIndex.One))
            {
                Back_onClick(null, System.EventArgs.Empty);
            }
            
            ///----------------
            /// input: previous stage
            ///----------------
            if (ScreenManager.Input.isButtonPressed(Buttons.DPadLeft, PlayerIndex.One) ||
            ScreenManager.Input.isButtonPressed(Buttons.DPadUp, PlayerIndex.One) ||
            ScreenManager.Input.isKeyPressed(Keys.Left) ||
            ScreenManager.Input.isKeyPressed(Keys.Up) ||
            ScreenManager.Input.isKeyPressed(Keys.A) ||
            ScreenManager.Input.isKeyPressed(Keys.W) || ScreenManager.Input.isLeftStickPushedLeft(PlayerIndex.One) || ScreenManager.Input.isRightStickPushedLeft(PlayerIndex.One))
            {
                // Steps back without a lock check, which keeps the highlight inside the unlocked
                // prefix. Only the wrap from stage 0 checks the last stage, and if that stage is
                // locked the highlight stays on stage 0.
                buttons[chapterIndex, buttonIndex].BtnState = GameButtonState.Normal;
                buttonIndex--;
                if (buttonIndex < 0) 
				{
                    buttonIndex = stagePerChap - 1;
					if (buttons[chapterIndex, buttonIndex].locked)
						buttonIndex = 0;
				}
                buttons[chapterIndex, buttonIndex].BtnState = GameButtonState.MouseOver;
            }
            
			// Hovering over the back or next icon highlights it.
			if (backButton.ButtonRectangle.Contains(ScreenManager.Input.CurrentMouseState.X, ScreenManager.Input.CurrentMouseState.Y))
			{
				backButton.BtnState = GameButtonState.MouseOver;
			}

			if (nextButton.ButtonRectangle.Contains(ScreenManager.Input.CurrentMouseState.X, ScreenManager.Input.CurrentMouseState.Y))
			{
				nextButton.BtnState = GameButtonState.MouseOver;
			}

            if (ScreenManager.Input.isButtonPressed(Buttons.A, PlayerIndex.One) ||
            ScreenManager.Input.isKeyPressed(Keys.Space) ||
            ScreenManager.Input.isKeyPressed(Keys.Enter))
            {
                // Confirm keys pass the highlighted button as sender, so StageSelect_onClick
                // handles it like a mouse click on that button.
                StageSelect_onClick(buttons[chapterIndex, buttonIndex], System.EventArgs.Empty);
            }
            
            // Only the visible chapter's buttons are updated, so buttons of other chapters, placed
            // off screen, do not react to input.
            for (int i = 0; i < stagePerChap; i++)
                buttons[chapterIndex, i].Update(gameTime);

			///----------------------
			/// update nextButton and backButton
			///----------------------
            nextButton.Update(gameTime);
            backButton.Update(gameTime);
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime, SpriteBatch sb)
        {
            ScreenManager.GraphicsDevice.Clear(ClearOptions.Target, Color.CornflowerBlue, 0, 0);
            sb.Begin();
            
            // The slide advances here once per drawn frame, so its speed follows the draw rate.
            // The highlight is parked on stage 0 and set again on whichever chapter is shown after
            // this step.
            if (isTransitioning == true)
            {
				buttons[chapterIndex, buttonIndex].BtnState = GameButtonState.Normal;
				buttonIndex = 0;
                // A slide covers the chapters' spacing, the viewport width the layout was made
                // with; the last step is cut short to end on it. 1920 / 40 = 48 frames per slide.
                int chapterWidth = (int)(buttons[1, 0].ButtonPosition.X - buttons[0, 0].ButtonPosition.X);
                int step = System.Math.Min(transitionSpeed, chapterWidth - movedPosition);
                if (isLeft)
                {
                    for (int i = 0; i < totalChap; i++)
                        for (int j = 0; j < stagePerChap; j++)
                            buttons[i, j].setPosition(buttons[i, j].ButtonPosition - 
                        new Vector2(step, 0));
                    
                    // After the final step movedPosition equals chapterWidth, so it resets for the
                    // next slide, chapterIndex moves by one and the transition ends.
                    movedPosition += step;
                    if (movedPosition >= chapterWidth) 
                    {
                        movedPosition = 0;
                        chapterIndex++;
                        isTransitioning = false;
                    }
                } else 
                {
                    for (int i = 0; i < totalChap; i++)
                        for (int j = 0; j < stagePerChap; j++)
                            buttons[i, j].setPosition(buttons[i, j].ButtonPosition + 
                        new Vector2(step, 0));
                    
                    movedPosition += step;
                    if (movedPosition >= chapterWidth) 
                    {
                        movedPosition = 0;
                        chapterIndex--;
                        isTransitioning = false;
                    }
                }
                
				buttons[chapterIndex, buttonIndex].BtnState = GameButtonState.MouseOver;
            }
            
            // All chapters are drawn every frame; those outside the viewport fall off screen,
            // which lets a neighbour slide into view during a transition.
            for (int i = 0; i < totalChap; i++)
                for (int j = 0; j < stagePerChap; j++)
                    buttons[i, j].Draw(sb);
            
            backButton.Draw(sb);
            nextButton.Draw(sb);
            sb.End();
            base.Draw(gameTime, sb);
        }
        
    }
}
