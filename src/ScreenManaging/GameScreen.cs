/*
 * Serves as the abstract base for playable level screens: it holds a level's settings (goal score,
 * scoop count, wind, pebble count, screen names and indices) and shares one ScreenManager with
 * every screen. Update checks for a pause request, then runs a "Ready" countdown and, once it
 * reaches zero, calls Simulate each frame, which derived screens override with the actual play.
 * Draw shows that countdown and a heads-up display of name, goal, score and remaining scoops.
 * Outcomes go back to the manager through SpecialScreenState (Pause, Win or Lose), and the Reset
 * methods re-arm the countdown for a replay or for leaving.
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
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using FarseerPhysics.Common;
using Experiment_626.PlayObjects;

namespace Experiment_626.ScreenManaging
{
    public abstract class GameScreen : DrawableGameComponent
    {
        ScreenManager manager;
        protected List<Scoop> scoops;
        public float mudPossition;
        protected World world;
        /// <summary>
        /// Working copy of countDownTime: it counts down during play and is restored from countDown
        /// by the Reset methods.
        /// </summary>
        int tempCountDown;
        bool drawn;
        bool active;
        bool paused;
        int goal;
        int scoopCount;
        Vector2 windForce;
        int pebbleCount;
        string name;
        string nextName;
        string prevName;
        int position;
        int nextIndex;
        int prevIndex;
        int countDownTime;

        public bool isDrawn{
            get { return drawn; }
            set { drawn = value; }
        }
        public bool isActive
        {
            get { return active; }
            set { active = value; }
        }
        public bool isPaused
        {
            get { return paused; }
            set { paused = value; }
        }
        public int goalScore
        {
            get { return goal; }
            set { goal = value; }
        }
        public int numOfScoops
        {
            get { return scoopCount; }
            set { scoopCount = value; }
        }
        public Vector2 wind
        {
            get { return windForce; }
            set { windForce = value; }
        }
        public int numOfPebbles
        {
            get { return pebbleCount; }
            set { pebbleCount = value; }
        }
        public string screenName
        {
            get { return name; }
            set { name = value; }
        }
        public string nextScreenName
        {
            get { return nextName; }
            set { nextName = value; }
        }
        public string prevScreenName
        {
            get { return prevName; }
            set { prevName = value; }
        }
        public int currentPosition
        {
            get { return position; }
            set { position = value; }
        }
        public int nextScreen
        {
            get { return nextIndex; }
            set { nextIndex = value; }
        }
        public int prevScreen
        {
            get { return prevIndex; }
            set { prevIndex = value; }
        }
        /// <summary>
        /// Initial countdown length in ticks; Update removes 2 per unpaused frame, so the default
        /// of 300 lasts 150 updates.
        /// </summary>
        public int countDown
        {
            get { return countDownTime; }
            set { countDownTime = value; }
        }
        /// <summary>
        /// Starts a screen paused, inactive and not drawn, with a countdown of 300 and no previous
        /// screen name.
        /// </summary>
        public GameScreen(Game game, string screenName, string nextScreenName, ref ScreenManager manager)
            : base(game)
        {
            StartUp(300, true, false, false, screenName, nextScreenName, null, ref manager);
        }
        public GameScreen(Game game, bool isDrawn, string screenName, string nextScreenName, string prevScreenName, ref ScreenManager manager)
            : base(game)
        {
            StartUp(300, true, false, isDrawn, screenName, nextScreenName, prevScreenName, ref manager);
        }
        public GameScreen(Game game, int countDown, bool isPaused, bool isActive, bool isDrawn, string screenName, string nextScreenName, string prevScreenName, ref ScreenManager manager)
            : base(game)
        {
            StartUp(countDown, isPaused, isActive, isDrawn, screenName, nextScreenName, prevScreenName, ref manager);
        }

        /// <summary>
        /// Because the constructors call this virtual method, an override runs before the derived
        /// class's constructor body. The manager must be non-null, since Player1 is read from it.
        /// </summary>
        public virtual void StartUp(int countDown, bool isPaused, bool isActive, bool isDrawn, string screenName, string nextScreenName, string prevScreenName, ref ScreenManager manager)
        {
            this.countDown = countDown;
            tempCountDown = countDown;
            this.isDrawn = isDrawn;
            this.isActive = isActive;
            this.screenName = screenName;
            this.nextScreenName = nextScreenName;
            this.prevScreenName = prevScreenName;
            this.isPaused = isPaused;
            this.manager = manager;
            // Every screen that is built clears the shared player's TempScore, so the order in
            // which screens are created affects the score.
            manager.Player1.TempScore = 0;
        }

        public ScreenManager ScreenManager
        {
            get { return manager; }
        }
        public override void Initialize()
        {
            base.Initialize();
        }

        public virtual void LoadContent()
        {
            base.LoadContent();
        }

        public virtual void UnloadContent()
        {
            base.UnloadContent();
        }

        public virtual void Draw(GameTime gameTime, SpriteBatch sb)
        {
            sb.Begin();
            // While the countdown is above zero, integer division shows it in hundreds: 300 shows
            // 3, 298 down to 200 show 2, and 99 down to 1 show 0.
            if (tempCountDown > 0)
            {
                int countDownInSecond = Convert.ToInt16(tempCountDown / 100);
                // A black copy at 80% opacity, drawn 2 pixels down and right, acts as a shadow for
                // the white text drawn next.
                sb.DrawString(manager.BigFont, "Ready...  " + countDownInSecond, new Vector2(Game.GraphicsDevice.Viewport.Width / 2 - manager.BigFont.MeasureString("Ready..." + countDownInSecond).X / 2 + 2, Game.GraphicsDevice.Viewport.Height / 2 - manager.DefaultFont.MeasureString("Ready").Y / 2 + 2), Color.Black * 0.8f);
                sb.DrawString(manager.BigFont, "Ready...  " + countDownInSecond, new Vector2(Game.GraphicsDevice.Viewport.Width / 2 - manager.BigFont.MeasureString("Ready..." + countDownInSecond).X / 2, Game.GraphicsDevice.Viewport.Height / 2 - manager.DefaultFont.MeasureString("Ready").Y / 2), Color.White);
            }
            // The heads-up display is placed at fixed offsets from the right edge of the viewport,
            // so it follows the window width but not its height.
            manager.FontEffect.Draw(sb, new Vector2(manager.GraphicsDevice.Viewport.Width - 472.5f, 337.5f), manager.DefaultFont, 3, Color.Orange, Color.Black, 1, 0.3f, screenName);
            manager.FontEffect.Draw(sb, new Vector2(manager.GraphicsDevice.Viewport.Width - 502.5f, 412.5f), manager.DefaultFont, 3, Color.Orange, Color.Black, 1, 0.3f, "Goal: " + goalScore);
            manager.FontEffect.Draw(sb, new Vector2(manager.GraphicsDevice.Viewport.Width - 502.5f, 472.5f), manager.DefaultFont, 3, Color.Orange, Color.Black, 1, 0.3f, "Score: " + manager.Player1.TempScore);
            manager.FontEffect.Draw(sb, new Vector2(manager.GraphicsDevice.Viewport.Width - 202.5f, 337.5f), manager.DefaultFont, 3, Color.Orange, Color.Black, 1, 0.3f, "Scoops");
            // Shows numOfScoops - scoops.Count + 1; for example, 5 scoops with 1 left in the list
            // shows 5. The scoops list must be set before Draw is called.
            manager.FontEffect.Draw(sb, new Vector2(manager.GraphicsDevice.Viewport.Width - 172.5f, 412.5f), manager.BigFont, 3, Color.Orange, Color.Black, 1, 0.3f, (numOfScoops - scoops.Count + 1).ToString());
            sb.End();
            base.Draw(gameTime);
        }

        public override void Update(GameTime gameTime)
        {
            // The pause request is checked even while isPaused is true; DoPause changes only the
            // manager's SpecialScreenState and does not change isPaused.
            if (this.ScreenManager.Input.isButtonPressed(Buttons.Start,PlayerIndex.One) || this.ScreenManager.Input.isKeyPressed(Keys.Space) || this.ScreenManager.Input.isKeyPressed(Keys.Escape))
                DoPause();
            if (!isPaused)
            {
                if (tempCountDown > 0)
                {
                    // Simulate starts only once the countdown reaches zero or below, so no play
                    // runs during "Ready".
                    tempCountDown -= 2;
                }
                else Simulate(gameTime);
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// Empty by default; derived screens put their per-frame play logic here, and it is called
        /// only when the screen is unpaused and the countdown has finished.
        /// </summary>
        public virtual void Simulate(GameTime gameTime)
        {

        }

        /// <summary>
        /// Prepares the level for a fresh attempt: the score is cleared, the countdown restored,
        /// and the screen drawn, active and unpaused.
        /// </summary>
        public virtual void ResetActive()
        {
            manager.Player1.TempScore = 0;
            tempCountDown = countDown;
            isDrawn = true;
            isActive = true;
            isPaused = false;
        }

        /// <summary>
        /// Puts the level away without clearing TempScore: it is hidden, inactive and paused, with
        /// the countdown re-armed for the next entry.
        /// </summary>
        public virtual void ResetPassive()
        {
            tempCountDown = countDown;
            isDrawn = false;
            isActive = false;
            isPaused = true;
        }

        public virtual void BeginPause()
        {
            manager.SpecialScreenState = SpecialScreen.Pause;
        }

        /// <summary>
        /// Overridable hook that by default only switches the manager to the pause screen.
        /// </summary>
        public virtual void DoPause()
        {
            BeginPause();
        }

        public virtual void DoWin()
        {
            ScreenManager.StopBGM();
            ScreenManager.PlayEffectSound((int)soundEffect.Win);
            // Highscore is indexed by CurrentLevel - 1, so it needs at least CurrentLevel entries;
            // the best score is replaced only when this run beats it.
            if (ScreenManager.Player1.Highscore[ScreenManager.Player1.CurrentLevel - 1] < ScreenManager.Player1.TempScore)
            {
                ScreenManager.Player1.Highscore[ScreenManager.Player1.CurrentLevel - 1] = ScreenManager.Player1.TempScore;
            }
            // Clearing the newest level unlocks the next one: for example, with CurrentLevel 3,
            // LevelCompleted 3 and three high scores, the result is LevelCompleted 4, a fourth
            // high score of 0, and CurrentLevel 4. Replaying an earlier level changes only its
            // best score.
            if (ScreenManager.Player1.CurrentLevel == ScreenManager.Player1.LevelCompleted)
            {
                ScreenManager.Player1.LevelCompleted += 1;

                ScreenManager.Player1.Highscore.Add(0);
                ScreenManager.Player1.CurrentLevel += 1;
            }
            // The player's total is rebuilt as the sum of every level's best score, after the
            // update above, so a new record is included before saving.
            int totalScore = 0;
            for (int i = 0; i < ScreenManager.Player1.Highscore.Count; i++)
            {
                totalScore += ScreenManager.Player1.Highscore.ElementAt(i);
            }
            ScreenManager.Player1.PlayerScore = totalScore;
            // The file is saved before particles are cleared and the screen is deactivated, and
            // the Win state is set last.
            ScreenManager.SaveFile();
            ScreenManager.PEngine.RemoveAllParticle();
            isActive = false;
            manager.SpecialScreenState = SpecialScreen.Win;
        }

        public virtual void DoLose(LoseReason reason)
        {
            ScreenManager.StopBGM();
            ScreenManager.PlayEffectSound((int)soundEffect.Lose);
            isActive = false;
            // A reason not listed here leaves the manager's previous loseMessage unchanged.
            switch (reason)
            {
                case LoseReason.TouchRock:
                    manager.loseMessage = "Don't catch pebbles!";
                    break;
                case LoseReason.TouchFloor:
                    manager.loseMessage = "Don't let your ice cream fall!";
                    break;
                case LoseReason.InadequateScore:
                    manager.loseMessage = "Try to score higher!";
                    break;
            }
            ScreenManager.PEngine.RemoveAllParticle();
            manager.SpecialScreenState = SpecialScreen.Lose;
        }
    }
}
