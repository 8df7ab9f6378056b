/*
 * Polls the mouse, the keyboard and four gamepads once per game update and keeps both the previous
 * and the current snapshot of each. Every query method reads only these stored snapshots and never
 * polls the device itself. Comparing the two snapshots tells a held input from one that changed on
 * this update. For this to work, Update must run before any screen queries input in a frame,
 * because the queries see whatever Update stored last.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Experiment_626.GameComponents
{
    public class InputProcessor : GameComponent
    {
        #region Fields

        /// <summary>
        /// Sizes the three gamepad arrays and bounds the polling loop. The PlayerIndex arguments
        /// are cast to int and used as indexes, so only the values 0 to 3 fit.
        /// </summary>
        public const int maxPlayer = 4;

        /// <summary>
        /// The last* fields hold the snapshot taken by the previous Update, and the current* fields
        /// hold the newest one.
        /// </summary>
        MouseState currentMouseState, lastMouseState;
        KeyboardState currentKeyboardState, lastKeyboardState;
        GamePadState[] currentGamePadState, lastGamePadState;
        /// <summary>
        /// This flag is only ever set to true here. It therefore reports whether the pad has been
        /// seen connected at any Update since construction, not whether it is connected now.
        /// </summary>
        Boolean[] gamePadConnected;

        #endregion

        #region Constructors

        public InputProcessor(Game game)
            : base(game)
        {
            // Before the first Update both snapshots are default states with nothing down. A key
            // already held at startup therefore reads as newly pressed on the first update.
            currentMouseState = new MouseState();
            lastMouseState = new MouseState();
            currentKeyboardState = new KeyboardState();
            lastKeyboardState = new KeyboardState();

            // The arrays start as default GamePadState values, which report IsConnected as false.
            currentGamePadState = new GamePadState[maxPlayer];
            lastGamePadState = new GamePadState[maxPlayer];
            gamePadConnected = new Boolean[maxPlayer];
        }

        #endregion

        #region Business Logic

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            // The current snapshot is copied to the last slot before polling. Reversing the two
            // steps would make both snapshots equal, and every pressed or clicked query would
            // return false.
            lastMouseState = currentMouseState;
            currentMouseState = Mouse.GetState();

            lastKeyboardState = currentKeyboardState;
            currentKeyboardState = Keyboard.GetState();

            for (int i = 0; i < maxPlayer; ++i)
            {
                lastGamePadState[i] = currentGamePadState[i];
                currentGamePadState[i] = GamePad.GetState((PlayerIndex)i);

                // A disconnected pad leaves the flag unchanged.
                if (currentGamePadState[i].IsConnected) gamePadConnected[i] = true;
            }

            base.Update(gameTime);
        }

        #endregion

        #region Methods

        #region Keyboard

        public bool isKeyDown(Keys key)
        {
            return currentKeyboardState.IsKeyDown(key);
        }

        /// <summary>
        /// True only on the update where the key goes from up to down. For a key held across three
        /// updates this gives true, false, false.
        /// </summary>
        public bool isKeyPressed(Keys key)
        {
            return lastKeyboardState.IsKeyUp(key) && currentKeyboardState.IsKeyDown(key);
        }

        #endregion

        #region GamePad

        public bool isGamepadConnected(PlayerIndex i)
        {
            return gamePadConnected[(int)i];
        }

        public bool isButtonDown(Buttons button, PlayerIndex i)
        {
            return currentGamePadState[(int)i].IsButtonDown(button);
        }

        /// <summary>
        /// Like isKeyPressed, this fires only on the update where the button goes from up to down.
        /// </summary>
        public bool isButtonPressed(Buttons button, PlayerIndex i)
        {
            return currentGamePadState[(int)i].IsButtonDown(button) && lastGamePadState[(int)i].IsButtonUp(button);
        }

        /// <summary>
        /// Any nonzero axis value counts. The code treats a negative X as left and a positive Y as
        /// up.
        /// </summary>
        public bool isLeftThumbstickMovesLeft(PlayerIndex i)
        {
            return currentGamePadState[(int)i].ThumbSticks.Left.X < 0;
        }

        public bool isLeftThumbstickMovesRight(PlayerIndex i)
        {
            return currentGamePadState[(int)i].ThumbSticks.Left.X > 0;
        }

        public bool isLeftThumbstickMovesUp(PlayerIndex i)
        {
            return currentGamePadState[(int)i].ThumbSticks.Left.Y > 0;
        }

        public bool isLeftThumbstickMovesDown(PlayerIndex i)
        {
            return currentGamePadState[(int)i].ThumbSticks.Left.Y < 0;
        }

        /// <summary>
        /// Returns the raw stick vector, with each axis unclamped and unrounded.
        /// </summary>
        public Vector2 getLeftThumbstickVector(PlayerIndex i)
        {
            return currentGamePadState[(int)i].ThumbSticks.Left;
        }

        public bool isRightThumbstickMovesLeft(PlayerIndex i)
        {
            return currentGamePadState[(int)i].ThumbSticks.Right.X < 0;
        }

        public bool isRightThumbstickMovesRight(PlayerIndex i)
        {
            return currentGamePadState[(int)i].ThumbSticks.Right.X > 0;
        }

        public bool isRightThumbstickMovesUp(PlayerIndex i)
        {
            return currentGamePadState[(int)i].ThumbSticks.Right.Y > 0;
        }

        public bool isRightThumbstickMovesDown(PlayerIndex i)
        {
            return currentGamePadState[(int)i].ThumbSticks.Right.Y < 0;
        }

        public Vector2 getRightThumbstickVector(PlayerIndex i)
        {
            return currentGamePadState[(int)i].ThumbSticks.Right;
        }

        public bool isDpadLeftDown(PlayerIndex i)
        {
            return currentGamePadState[(int)i].DPad.Left == ButtonState.Pressed;
        }

        /// <summary>
        /// Fires on the first update the direction pad reads Pressed after reading Released.
        /// </summary>
        public bool isDpadLeftPressed(PlayerIndex i)
        {
            return currentGamePadState[(int)i].DPad.Left == ButtonState.Pressed && lastGamePadState[(int)i].DPad.Left == ButtonState.Released;
        }

        public bool isDpadRightDown(PlayerIndex i)
        {
            return currentGamePadState[(int)i].DPad.Right == ButtonState.Pressed;
        }

        public bool isDpadRightPressed(PlayerIndex i)
        {
            return currentGamePadState[(int)i].DPad.Right == ButtonState.Pressed && lastGamePadState[(int)i].DPad.Right == ButtonState.Released;
        }

        public bool isDpadUpDown(PlayerIndex i)
        {
            return currentGamePadState[(int)i].DPad.Up == ButtonState.Pressed;
        }

        public bool isDpadUpPressed(PlayerIndex i)
        {
            return currentGamePadState[(int)i].DPad.Up == ButtonState.Pressed && lastGamePadState[(int)i].DPad.Up == ButtonState.Released;
        }

        public bool isDpadDownDown(PlayerIndex i)
        {
            return currentGamePadState[(int)i].DPad.Down == ButtonState.Pressed;
        }

        public bool isDpadDownPressed(PlayerIndex i)
        {
            return currentGamePadState[(int)i].DPad.Down == ButtonState.Pressed && lastGamePadState[(int)i].DPad.Down == ButtonState.Released;
        }


        /// <summary>
        /// A push requires the previous axis value to be exactly 0. Moving from 0 to -0.4 counts as
        /// a push left, but moving from -0.2 to -0.6 does not, so the stick must return to centre
        /// before it can fire again.
        /// </summary>
        public bool isLeftStickPushedLeft(PlayerIndex i)
        {
            return currentGamePadState[(int)i].ThumbSticks.Left.X < 0 && lastGamePadState[(int)i].ThumbSticks.Left.X == 0;
        }

        public bool isLeftStickPushedRight(PlayerIndex i)
        {
            return currentGamePadState[(int)i].ThumbSticks.Left.X > 0 && lastGamePadState[(int)i].ThumbSticks.Left.X == 0;
        }

        public bool isLeftStickPushedUp(PlayerIndex i)
        {
            return currentGamePadState[(int)i].ThumbSticks.Left.Y > 0 && lastGamePadState[(int)i].ThumbSticks.Left.Y == 0;
        }

        public bool isLeftStickPushedDown(PlayerIndex i)
        {
            return currentGamePadState[(int)i].ThumbSticks.Left.Y < 0 && lastGamePadState[(int)i].ThumbSticks.Left.Y == 0;
        }

        public bool isRightStickPushedLeft(PlayerIndex i)
        {
            return currentGamePadState[(int)i].ThumbSticks.Right.X < 0 && lastGamePadState[(int)i].ThumbSticks.Right.X == 0;
        }

        public bool isRightStickPushedRight(PlayerIndex i)
        {
            return currentGamePadState[(int)i].ThumbSticks.Right.X > 0 && lastGamePadState[(int)i].ThumbSticks.Right.X == 0;
        }

        public bool isRightStickPushedUp(PlayerIndex i)
        {
            return currentGamePadState[(int)i].ThumbSticks.Right.Y > 0 && lastGamePadState[(int)i].ThumbSticks.Right.Y == 0;
        }

        public bool isRightStickPushedDown(PlayerIndex i)
        {
            return currentGamePadState[(int)i].ThumbSticks.Right.Y < 0 && lastGamePadState[(int)i].ThumbSticks.Right.Y == 0;
        }
        #endregion

        #region Mouse

        public bool isLeftMouseDown()
        {
            return currentMouseState.LeftButton == ButtonState.Pressed;
        }

        /// <summary>
        /// Unlike keys and buttons, a click fires on release: the button was Pressed in the last
        /// snapshot and is Released now.
        /// </summary>
        public bool isLeftMouseClicked()
        {
            return currentMouseState.LeftButton == ButtonState.Released && lastMouseState.LeftButton == ButtonState.Pressed;
        }

        public bool isRightMouseDown()
        {
            return currentMouseState.RightButton == ButtonState.Pressed;
        }

        public bool isRightMouseClicked()
        {
            return currentMouseState.RightButton == ButtonState.Released && lastMouseState.RightButton == ButtonState.Pressed;
        }

        public bool isMiddleMouseDown()
        {
            return currentMouseState.MiddleButton == ButtonState.Pressed;
        }

        public bool isMiddleMouseClicked()
        {
            return currentMouseState.MiddleButton == ButtonState.Released && lastMouseState.MiddleButton == ButtonState.Pressed;
        }

        #endregion

        #endregion

        /// <summary>
        /// Gives callers the whole current mouse snapshot, for example its cursor position.
        /// </summary>
        public MouseState CurrentMouseState
        {
            get
            {
                return currentMouseState;
            }
        }
    }
}
