using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Experiment_626.GameComponents
{
    /// <summary>
    /// This class is used to hold Player information
    /// </summary>
    public class Player
    {
        /// <summary>
        /// This list is created in both constructors, so it is never null. The getter returns the
        /// list itself, so callers can change it.
        /// </summary>
        private List<int> highscore;

        #region Properties
        /// <summary>
        /// Gets or sets the name of the player.
        /// </summary>
        /// <value>The name of the player.</value>
        public string PlayerName { get; set; }
        /// <summary>
        /// Gets or sets the player score.
        /// </summary>
        /// <value>The player score.</value>
        public int PlayerScore { get; set; }
        /// <summary>
        /// Gets or sets the temp score.
        /// </summary>
        /// <value>The temp score.</value>
        public int TempScore { get; set; }
        /// <summary>
        /// Gets the highscore.
        /// </summary>
        /// <value>The highscore.</value>
        public List<int> Highscore
        {
            get { return highscore; }
        }
        /// <summary>
        /// Gets or sets the number of LevelCompleted.
        /// </summary>
        /// <value>The level completed.</value>
        public int LevelCompleted { get; set; }
        /// <summary>
        /// Gets or sets the CurrentLevel.
        /// </summary>
        /// <value>The current level.</value>
        public int CurrentLevel { get; set; }
        #endregion


        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="Player"/> class.
        /// </summary>
        /// <param name="playerName">Name of the player.</param>
        public Player(string playerName)
        {
            PlayerName = playerName;
            highscore = new List<int>();
            // A new player starts on level 1 with LevelCompleted at 1 and both scores at zero.
            // Stage scoring adds its points to TempScore.
            LevelCompleted = 1;
            PlayerScore = 0;
            TempScore = 0;
            CurrentLevel = 1;
        }
        #endregion

        #region Default_Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="Player"/> class.
        /// </summary>
        public Player()
        {
            // This matches the named constructor except that PlayerName is an empty string.
            PlayerName = "";
            highscore = new List<int>();
            LevelCompleted = 1;
            PlayerScore = 0;
            TempScore = 0;
            CurrentLevel = 1;
        }
        #endregion
    }
}
