/*
 * Sets up the game host with a full-screen 1920x1080 back buffer, an input processor and a screen
 * manager that is handed that same input object. LoadContent registers eleven stage screens with
 * the manager. Each stage gets its own name, the name of the screen that follows it and the name
 * of the one before it, so the chain runs from "Menu" through Stage 1 to Stage 11 and back to
 * "Menu". Update advances the components only while the window is active, and Draw clears to black
 * before the components draw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using Experiment_626.GameScreens;
using Experiment_626.GameComponents;
using Experiment_626.ScreenManaging;

namespace Experiment_626
{
    public class Game : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        ScreenManager screenManager;

        InputProcessor input;

        public Game()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";

            // 1920 x 1080

            graphics.PreferredBackBufferWidth = 1920;
            graphics.PreferredBackBufferHeight = 1080;
            // The screen manager gets the input instance directly. It is also registered as a
            // service at the next step, so other code can fetch the same object by its type.
            graphics.IsFullScreen = true;

            input = new InputProcessor(this);
            screenManager = new ScreenManager(this, input);
            Components.Add(input);
            // Registering by type lets any component ask Game.Services for the InputProcessor
            // instead of having it passed in.
            Services.AddService(typeof(InputProcessor), input);
            Components.Add(screenManager);
        }

        protected override void Initialize()
        {
            this.IsMouseVisible = false;
            base.Initialize();
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            // Each stage's first string is its own name, the second the screen that follows it and
            // the third the screen before it. These names have to match the strings other screens
            // pass to moveToScreen, such as "Stage " + level number.
            screenManager.addScreen(new Stage1(this, 400, false, false, false, "Stage 1", "Stage 2", "Menu", ref this.screenManager));
            screenManager.addScreen(new Stage2(this, 400, false, false, false, "Stage 2", "Stage 3", "Stage 1", ref this.screenManager));
            screenManager.addScreen(new Stage3(this, 400, false, false, false, "Stage 3", "Stage 4", "Stage 2", ref this.screenManager));
            screenManager.addScreen(new Stage4(this, 400, false, false, false, "Stage 4", "Stage 5", "Stage 3", ref this.screenManager));
            screenManager.addScreen(new Stage5(this, 400, false, false, false, "Stage 5", "Stage 6", "Stage 4", ref this.screenManager));
            screenManager.addScreen(new Stage6(this, 400, false, false, false, "Stage 6", "Stage 7", "Stage 5", ref this.screenManager));
            screenManager.addScreen(new Stage7(this, 400, false, false, false, "Stage 7", "Stage 8", "Stage 6", ref this.screenManager));
            screenManager.addScreen(new Stage8(this, 400, false, false, false, "Stage 8", "Stage 9", "Stage 7", ref this.screenManager));
            screenManager.addScreen(new Stage9(this, 400, false, false, false, "Stage 9", "Stage 10", "Stage 8", ref this.screenManager));
            screenManager.addScreen(new Stage10(this, 400, false, false, false, "Stage 10", "Stage 11", "Stage 9", ref this.screenManager));
            screenManager.addScreen(new Stage11(this, 400, false, false, false, "Stage 11", "Menu", "Stage 10", ref this.screenManager));
        }

        protected override void UnloadContent()
        {
        }

        protected override void Update(GameTime gameTime)
        {
            // When the window loses focus, base.Update is skipped and no component updates, which
            // pauses the game. Draw still runs, so the last frame stays on screen.
            if (this.IsActive)
            {
                base.Update(gameTime);
            }
        }

        protected override void Draw(GameTime gameTime)
        {
            // Clearing before base.Draw matters because the components' draws then land on a fresh
            // black frame.
            this.GraphicsDevice.Clear(Color.Black);
            base.Draw(gameTime);
        }
    }
}
