using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

// PlayerStageInfo
// 
// This defines an object for player stage information.
// This takes three attributes.

namespace Experiment_626.GameComponents
{
    /// <summary>
    /// This holds one stage's unlock state and saved score for a player.
    /// </summary>
    public class PlayerStageInfo
    {
        // Stages are in this form: "stage #"
        // i.e. "stage 1", "stage 14", "stage 20", etc.
        private string _stage;

        public string stage
        {
            get { return _stage; }
            set { _stage = value; }
        }

        // A boolean for determining if this level/stage has been unlocked
        private bool _unlocked;

        public bool unlocked
        {
            get { return _unlocked; }
            set { _unlocked = value; }
        }

        private int _stageScore;

        public int stageScore
        {
            get { return _stageScore; }
            set { _stageScore = value; }
        }

        public PlayerStageInfo(string stage, bool unlocked, int stageScore)
        {
            this.stage = stage;
            this.unlocked = unlocked;
            this.stageScore = stageScore;
        }

        /// <summary>
        /// A default instance has an empty stage name, is locked, and has a score of 0.
        /// </summary>
        public PlayerStageInfo()
        {
            this.stage = "";
            this.unlocked = false;
            this.stageScore = 0;
        }
    }
}
