/*
 * Forms an abstract base for screens: a DrawableGameComponent that keeps the ScreenManager it was
 * given, a button focus index and a transition flag. Both constructors route through the virtual
 * StartUp, which resets the index to 0. LoadContent and UnloadContent are redeclared as new
 * virtual methods so subclasses can override them. Draw takes a SpriteBatch along with the
 * GameTime.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Experiment_626.ScreenManaging
{
    public abstract class TopScreen : DrawableGameComponent
    {
        ScreenManager manager;
        int btnIndex;
        bool isTransition;
        public int buttonIndex { get { return btnIndex; } set { btnIndex = value; } }
        public bool isTransitioning { get { return isTransition; } set { isTransition = value; } }

        public TopScreen(Game game, ref ScreenManager manager)
            : base(game)
        {
            // StartUp is virtual and called from the constructor, so a subclass override runs
            // before the subclass constructor body does.
            StartUp(ref manager);
        }

        public TopScreen(Game game, bool isActive, ref ScreenManager manager)
            : base(game)
        {
            StartUp(ref manager);
        }

        public virtual void StartUp(ref ScreenManager manager)
        {
            buttonIndex = 0;
            this.manager = manager;
        }

        public ScreenManager ScreenManager
        {
            get { return manager; }
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// The `new` keyword hides DrawableGameComponent.LoadContent. A call made through a
        /// DrawableGameComponent reference reaches the base method, not this one or its overrides.
        /// </summary>
        public virtual new void LoadContent()
        {
            base.LoadContent();
        }

        public virtual new void UnloadContent()
        {
            base.UnloadContent();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }
        public virtual void Draw(GameTime gameTime, SpriteBatch sb)
        {
            base.Draw(gameTime);
        }
    }
}
