using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using FarseerPhysics.Dynamics;
using Experiment_626.GameComponents;
using Experiment_626.PlayObjects;
using Experiment_626.ScreenManaging;

// Each test runs its own game window; MonoGame runs one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Experiment_626.Tests
{
    /// <summary>
    /// The real Game, started as Program starts it, then played one update at a time: keys and
    /// clicks go in through the game's own InputProcessor and the ScreenManager runs each frame.
    /// </summary>
    sealed class Play
    {
        public static readonly GameTime Frame = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1 / 60.0));

        // Kept here so that no game is finalized, which would close its window from another
        // thread while the next game opens one.
        static readonly List<Game> games = new List<Game>();

        public readonly Game Game;
        public readonly ScreenManager Manager;
        readonly InputProcessor input;

        static Play()
        {
            // The save lives in isolated storage under the XDG data folder: keep the player's own
            // save out of the tests.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", System.IO.Path.Combine(System.IO.Path.GetTempPath(), "Experiment_626.Tests"));
        }

        /// <summary>
        /// Starts a game on the given save, or on none. MonoGame's sound does not start again in
        /// one process once a Game is disposed, so each game stays open until the run ends, its
        /// music stopped to free the sound it holds.
        /// </summary>
        public Play(Player save = null)
        {
            foreach (Game open in games)
                open.Components.OfType<ScreenManager>().Single().StopBGM();
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForDomain();
            if (store.FileExists("SaveFile.sav"))
                store.DeleteFile("SaveFile.sav");
            string error = "";
            if (save != null)
                SaveLoad.Write(save, "SaveFile.sav", ref error);
            Game = new Game();
            games.Add(Game);
            Game.RunOneFrame();
            Manager = Game.Components.OfType<ScreenManager>().Single();
            input = (InputProcessor)Game.Services.GetService(typeof(InputProcessor));
        }

        /// <summary>
        /// A save in which stages 1 to the given one are unlocked, with these best scores.
        /// </summary>
        public static Player Save(int levelCompleted, params int[] highscores)
        {
            Player player = new Player("Player 1");
            player.LevelCompleted = levelCompleted;
            player.Highscore.AddRange(highscores);
            return player;
        }

        public GameScreen Stage(int number)
        {
            return Field<List<GameScreen>>(Manager, "gameScrns")[number - 1];
        }

        public T Menu<T>(SpecialScreen screen)
        {
            return (T)(object)Field<List<TopScreen>>(Manager, "menuScreens")[(int)screen];
        }

        public static T Field<T>(object owner, string name)
        {
            for (Type t = owner.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (f != null)
                    return (T)f.GetValue(owner);
            }
            throw new MissingFieldException(owner.GetType().Name, name);
        }

        void Set(string field, object state)
        {
            typeof(InputProcessor).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(input, state);
        }

        /// <summary>
        /// One frame as the game's loop runs it: the sound's bookkeeping, then the screens.
        /// </summary>
        void Update()
        {
            FrameworkDispatcher.Update();
            Manager.Update(Frame);
        }

        /// <summary>
        /// One frame in which the key goes down; it is let go after.
        /// </summary>
        public void Press(Keys key)
        {
            Set("lastKeyboardState", new KeyboardState());
            Set("currentKeyboardState", new KeyboardState(key));
            Update();
            Set("lastKeyboardState", new KeyboardState(key));
            Set("currentKeyboardState", new KeyboardState());
        }

        /// <summary>
        /// One frame in which the left button, pressed over the point, is let go.
        /// </summary>
        public void Click(Vector2 at)
        {
            Set("lastMouseState", new MouseState((int)at.X, (int)at.Y, 0, ButtonState.Pressed, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released));
            Set("currentMouseState", new MouseState((int)at.X, (int)at.Y, 0, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released));
            Update();
            Set("lastMouseState", new MouseState());
            Set("currentMouseState", new MouseState());
        }

        /// <summary>
        /// Runs frames, holding the keys steer gives for each, until done; false if the frames ran
        /// out first.
        /// </summary>
        public bool Frames(int most, Func<Keys[]> steer, Func<bool> done)
        {
            for (int i = 0; i < most && !done(); i++)
            {
                Keys[] held = steer();
                Set("lastKeyboardState", new KeyboardState(held));
                Set("currentKeyboardState", new KeyboardState(held));
                Update();
            }
            return done();
        }

        public bool Frames(int most, Func<bool> done)
        {
            return Frames(most, () => new Keys[0], done);
        }

        public void Frames(int count)
        {
            Frames(count, () => false);
        }

        public bool Ended()
        {
            return Manager.SpecialScreenState != SpecialScreen.None;
        }

        /// <summary>
        /// Moves the screen's highlight down to the button and confirms it.
        /// </summary>
        public void Choose(TopScreen screen, int button)
        {
            while (screen.buttonIndex != button)
                Press(Keys.Down);
            Press(Keys.Enter);
        }

        /// <summary>
        /// Slides the cone to the far side from the newest scoop until it lands on the floor.
        /// </summary>
        public void LoseByTheFloor(GameScreen stage)
        {
            Keys away = Field<List<Scoop>>(stage, "scoops").Last().scoopBody.Position.X < Toolkit.ConvertUnits.ToSimUnits(960f) ? Keys.D : Keys.A;
            Frames(1000, () => new[] { away }, Ended);
            Xunit.Assert.Equal(SpecialScreen.Lose, Manager.SpecialScreenState);
        }

        /// <summary>
        /// Plays a stage that drops one scoop at a time to its win.
        /// </summary>
        public void Win(int stage)
        {
            Frames(4000, Catch(Stage(stage)), Ended);
            Xunit.Assert.Equal(SpecialScreen.Win, Manager.SpecialScreenState);
        }

        /// <summary>
        /// Slides the cone so that the top of its stack comes under the target, offset by the
        /// given sim units: the way a player catches.
        /// </summary>
        public static Func<Keys[]> Steer(GameScreen stage, Func<Body> target, Func<float> offset = null)
        {
            float lastX = float.NaN;
            return () =>
            {
                Body cone = Field<Cone>(stage, "cone").coneBody;
                float x = cone.Position.X;
                float speed = float.IsNaN(lastX) ? 0 : (x - lastX) * 60;
                lastX = x;
                Body aim = target();
                Scoop top = Landed(stage).LastOrDefault();
                float error = aim == null ? 0 : aim.Position.X + (offset == null ? 0 : offset()) - (top == null ? x : top.scoopBody.Position.X);
                // Gently: a stack shaken sideways does not stay straight.
                float wanted = MathHelper.Clamp(error * 4, -1, 1);
                if (speed < wanted - 0.01f)
                    return new[] { Keys.D };
                if (speed > wanted + 0.01f)
                    return new[] { Keys.A };
                return new Keys[0];
            };
        }

        /// <summary>
        /// Steers under the oldest scoop still falling.
        /// </summary>
        public static Func<Keys[]> Catch(GameScreen stage)
        {
            return Steer(stage, () => Falling(stage));
        }

        public static Body Falling(GameScreen stage)
        {
            List<Scoop> scoops = Field<List<Scoop>>(stage, "scoops");
            int landed = Landed(stage).Count();
            return landed < scoops.Count ? scoops[landed].scoopBody : null;
        }

        /// <summary>
        /// The scoops that have landed: in stages that drop one at a time all but the newest.
        /// </summary>
        public static IEnumerable<Scoop> Landed(GameScreen stage)
        {
            List<Scoop> scoops = Field<List<Scoop>>(stage, "scoops");
            FieldInfo untouched = stage.GetType().GetField("untouchedScoops", BindingFlags.Instance | BindingFlags.NonPublic);
            int falling = untouched == null ? 1 : (int)untouched.GetValue(stage);
            return scoops.Take(scoops.Count - falling);
        }
    }
}
