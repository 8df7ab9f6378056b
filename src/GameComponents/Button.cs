using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Experiment_626.ScreenManaging;
using Experiment_626.GameScreens;

namespace Experiment_626.GameComponents
{
    /// <summary>
    /// A clickable button whose hit rectangle is the button texture size times the scale. An icon
    /// sits near its right edge, and a caption sits 40 pixels in from the left, vertically centred.
    /// </summary>
    class Button
    {
        // Holds button textures.
        Texture2D buttonTexture;
        Texture2D shadowTexture;
        Texture2D normalTexture;
        Texture2D changedTexture;

        // Style of font used with the button.
        SpriteFont capStyle;
        
        // Button caption.
        string btnCaption;
        
        // Button and caption positions.
        Vector2 captionPos;
        Vector2 iconPos;

        // Holds input actions.
        InputProcessor input;
        
        // Button rectangle.
        Rectangle btnRec;

        // Button origin and position.
        Vector2 originPos;
        Vector2 buttonPos;

        // X and Y scale applied to the button
        float scaleX;
        float scaleY;

        // Dimensions of the button.
        int btnHeight;
        int btnWidth;

        // Dimensions of the icon.
        int iconHeight;
        int iconWidth;

        # region Properties

        /// <summary>
        /// Only Draw reads this flag. Update raises onClick whether or not the button is disabled.
        /// </summary>
        public bool disabled
        {
            get;
            set;
        }

        public Rectangle ButtonRectangle
        {
            get { return btnRec; }
        }

        public GameButtonState BtnState
        { 
            get { return btnState; }
            set { btnState = value; }
        }

        /// <summary>
        /// Setting this moves only where the button texture is drawn. The hit rectangle, icon and
        /// caption move only through setPosition.
        /// </summary>
        public Vector2 ButtonPosition
        {
            get { return buttonPos; }
            set { buttonPos = value; }
        }
        
        public int ButtonHeight
        {
            get { return btnHeight; }
        }
        public int ButtonWidth
        {
            get { return btnWidth; }
        }

        #endregion 

        // Handler for the button clicked event.
        public event EventHandler onClick;

        // Button Current State [DEFAULT = Normal]
        private GameButtonState btnState = GameButtonState.Normal;

        /// <summary>
        /// Sets up a button with the specified information.
        /// </summary>
        /// <param name="input">The input processor.</param>
        /// <param name="buttonTexture">The texture for the button.</param>
        /// <param name="shadowTexture">The texture for the shadow button.</param>
        /// <param name="normalTexture">The normal icon texture.</param>
        /// <param name="changedTexture">The alternate icon texture.</param>
        /// <param name="posX">The X coordinate.</param>
        /// <param name="posY">The Y coordinate.</param>
        /// <param name="capStyle">The font type.</param>
        /// <param name="btnCaption">The caption to be displayed.</param>
        public Button(InputProcessor input, Texture2D buttonTexture, Texture2D shadowTexture, Texture2D normalTexture, Texture2D changedTexture, int posX, int posY, SpriteFont capStyle, string btnCaption)
        {
            // A scale of 1.0 draws every texture at its own pixel size.
            StartUp(input, buttonTexture, shadowTexture, normalTexture, changedTexture, posX, posY, 1.0f, 1.0f, capStyle, btnCaption);
        }

        /// <summary>
        /// Sets up a button with the specified information.
        /// </summary>
        /// <param name="input">The input processor.</param>
        /// <param name="buttonTexture">The texture for the button.</param>
        /// <param name="shadowTexture">The texture for the shadow button.</param>
        /// <param name="normalTexture">The normal icon texture.</param>
        /// <param name="changedTexture">The alternate icon texture.</param>
        /// <param name="posX">The X coordinate.</param>
        /// <param name="posY">The Y coordinate.</param>
        /// <param name="scaleX">The X scale.</param>
        /// <param name="scaleY">The Y scale.</param>
        /// <param name="capStyle">The font type.</param>
        /// <param name="btnCaption">The caption to be displayed.</param>
        public Button(InputProcessor input, Texture2D buttonTexture, Texture2D shadowTexture, Texture2D normalTexture, Texture2D changedTexture, int posX, int posY, float scaleX, float scaleY, SpriteFont capStyle, string btnCaption)
        {
            StartUp(input, buttonTexture, shadowTexture, normalTexture, changedTexture, posX, posY, scaleX, scaleY, capStyle, btnCaption);
        }


        /// <summary>
        /// Initializes local variables for the button's 
        /// texture, icon textures, scale, position, style, and caption.
        /// It calculates the height and width of the button and the icon,
        /// then calls setPosition to set the position 
        /// of the button, icon, and the caption.
        /// </summary>
        /// <param name="input">The input processor.</param>
        /// <param name="buttonTexture">The texture for the button.</param>
        /// <param name="shadowTexture">The texture for the shadow button.</param>
        /// <param name="normalTexture">The normal icon texture.</param>
        /// <param name="changedTexture">The alternate icon texture.</param>
        /// <param name="posX">The X coordinate.</param>
        /// <param name="posY">The Y coordinate.</param>
        /// <param name="scaleX">The X scale.</param>
        /// <param name="scaleY">The Y scale.</param>
        /// <param name="capStyle">The font type.</param>
        /// <param name="btnCaption">The caption to be displayed.</param>
        public void StartUp(InputProcessor input, Texture2D buttonTexture, Texture2D shadowTexture, Texture2D normalTexture, Texture2D changedTexture, int posX, int posY, float scaleX, float scaleY, SpriteFont capStyle, string btnCaption)
        {
            this.input = input;

            this.buttonTexture = buttonTexture;
            this.shadowTexture = shadowTexture;
            this.normalTexture = normalTexture;
            this.changedTexture = changedTexture;
            this.scaleX = scaleX;
            this.scaleY = scaleY;
            this.btnCaption = btnCaption;

            // Sizes are rounded to whole pixels. For example, a 200x60 texture with scaleX 1.5 and
            // scaleY 0.5 gives a 300x30 button. Convert.ToInt32 rounds exact halves to the nearest
            // even number.
            btnHeight = Convert.ToInt32(buttonTexture.Height * scaleY);
            btnWidth = Convert.ToInt32(buttonTexture.Width * scaleX);

            // The icon size is taken from normalTexture only. changedTexture is drawn at the same
            // iconPos, so it lines up only if it has the same size.
            iconHeight = Convert.ToInt32(normalTexture.Height * scaleY);
            iconWidth = Convert.ToInt32(normalTexture.Width * scaleX);

            this.capStyle = capStyle;
            this.btnCaption = btnCaption;

            // setPosition reads btnWidth, btnHeight, iconWidth and capStyle, so it must run after
            // they are assigned. Run earlier, it would lay out with zero sizes, or fail when
            // measuring with a null font.
            setPosition(posX, posY);

            disabled = false;
        }

        /// <summary>
        /// Sets the position of the button based on the 
        /// X and Y coordinates passed in. The rectangle button, icon, 
        /// and caption positions are obtained using the X and Y coordinates.
        /// </summary>
        /// <param name="x">The X coordinate.</param>
        /// <param name="y">The Y coordinate.</param>
        public void setPosition(int x, int y)
        {

            // Set origin with respect to the icon
            originPos = new Vector2(0.0f, 0.0f);

            // Set button's position
            buttonPos.X = x;
            // Caption Y example: a button at y=50 that is 60 high, with a caption 24 high, gives
            // 50 + 30 - 12 = 68. btnHeight / 2 is integer division, so an odd height loses half a
            // pixel.
            buttonPos.Y = y;

            // Set button's rectangle position
            btnRec = new Rectangle(x, y, btnWidth, btnHeight);

            // Set icon position
            iconPos.X = buttonPos.X + btnWidth - iconWidth - 20; // 20 pixels in from the right edge of the button
            // The icon shares the button's top edge. Example: a button at x=100 that is 300 wide,
            // with a 40-wide icon, puts the icon at 100 + 300 - 40 - 20 = 340.
            iconPos.Y = buttonPos.Y;

            // Set caption position
            // X position = 40 pixels away from the left of the button
            captionPos.X = buttonPos.X + 40;

            // Y position = the middle of the height of the button 
            // minus the middle of the height of the caption
            captionPos.Y = buttonPos.Y + ((btnHeight / 2) -
                (capStyle.MeasureString(btnCaption).Y / 2));

        }
        /// <summary>
        /// Sets the position of the button based on the 
        /// X and Y coordinates passed in. The rectangle button, icon, 
        /// and caption positions are obtained using the X and Y coordinates.
        /// </summary>
        /// <param name="position">The Vector2 position.</param>
        public void setPosition(Vector2 position)
        {

            // Set origin with respect to the icon
            originPos = new Vector2(0.0f, 0.0f);

            // Set button's position
            buttonPos.X = position.X;
            // The float position is kept as given, but the hit rectangle is rounded with
            // Convert.ToInt16. That conversion throws OverflowException outside -32768 to 32767.
            buttonPos.Y = position.Y;

            // Set button's rectangle position
            btnRec = new Rectangle(Convert.ToInt16(position.X), Convert.ToInt16(position.Y), btnWidth, btnHeight);

            // Set icon position
            iconPos.X = buttonPos.X + btnWidth - iconWidth - 20; // 20 pixels in from the right edge of the button
            iconPos.Y = buttonPos.Y;

            // Set caption position
            // X position = 40 pixels away from the left of the button
            captionPos.X = buttonPos.X + 40;

            // Y position = the middle of the height of the button 
            // minus the middle of the height of the caption
            captionPos.Y = buttonPos.Y + ((btnHeight / 2) -
                (capStyle.MeasureString(btnCaption).Y / 2));

        }

        /// <summary>
        /// Updates the button's current state and event handlers.
        /// Will also raise the onClick event when any button 
        /// is pressed.
        /// </summary>
        /// <param name="gameTime"></param>
        public void Update(GameTime gameTime)
        {
            // get mouse position

            bool contains = btnRec.Contains(input.CurrentMouseState.X,
                input.CurrentMouseState.Y);
            // Only a click made while the pointer is inside the rectangle counts. The test uses
            // the current mouse state.
            if (contains)
            {
                // The state is set to Pressed before onClick is raised, so handlers already see
                // Pressed. Update never moves the state back, so callers set BtnState themselves
                // to return to Normal.
                if(input.isLeftMouseClicked())
                {
                    // button pressed
                    btnState = GameButtonState.Pressed;

                    // raise the button event
                    if (onClick != null)
                        onClick(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Draws the buttons according to the current state if this is 
        /// not disabled entirely. If the buttons are disabled altogether, 
        /// then it will draw the disabled version of the button.
        /// </summary>
        /// <param name="spriteBatch">The sprite batch used to render the
        /// button info to the screen.</param>
        public void Draw(SpriteBatch spriteBatch)
        {
            // draw button
            spriteBatch.Draw(buttonTexture, buttonPos, null, Color.White, 0f, originPos, new Vector2(scaleX, scaleY), SpriteEffects.None, 0f);

            // draw icon according to state
            if (!disabled)
            {
                // Normal adds the shadow overlay under the normal icon. MouseOver and Pressed draw
                // only the changed icon, with no shadow overlay.
                switch (btnState)
                {
                    case GameButtonState.Normal:
                        spriteBatch.Draw(shadowTexture, buttonPos, null, Color.White, 0f, originPos, new Vector2(scaleX, scaleY), SpriteEffects.None, 0f);
                        spriteBatch.Draw(normalTexture, iconPos, null, Color.White, 0f, originPos, new Vector2(scaleX, scaleY), SpriteEffects.None, 0f);
                        break;

                    case GameButtonState.MouseOver:
                        spriteBatch.Draw(changedTexture, iconPos, null, Color.White, 0f, originPos, new Vector2(scaleX, scaleY), SpriteEffects.None, 0f);
                        break;

                    case GameButtonState.Pressed:
                        spriteBatch.Draw(changedTexture, iconPos, null, Color.White, 0f, originPos, new Vector2(scaleX, scaleY), SpriteEffects.None, 0f);
                        break;

                    default:
                        spriteBatch.Draw(normalTexture, iconPos, null, Color.White, 0f, originPos, new Vector2(scaleX, scaleY), SpriteEffects.None, 0f);
                        break;
                }
            }
            else
            {
                // A disabled button looks the same as Normal, whatever its state.
                spriteBatch.Draw(shadowTexture, buttonPos, null, Color.White, 0f, originPos, new Vector2(scaleX, scaleY), SpriteEffects.None, 0f);
                spriteBatch.Draw(normalTexture, iconPos, null, Color.White, 0f, originPos, new Vector2(scaleX, scaleY), SpriteEffects.None, 0f);
            }

            // draw shadow "pseudo-Cartoonish effects"
            spriteBatch.DrawString(capStyle, btnCaption, captionPos + new Vector2(2, 2), Color.Black * 0.4f);
            // Four brown copies at 30% alpha, offset 2 pixels in each direction, plus a black copy
            // at 40% alpha down-right, form the outline. They must be drawn before the white
            // caption so the caption stays on top.
            spriteBatch.DrawString(capStyle, btnCaption, captionPos + new Vector2(2, 0), Color.Brown * 0.3f);
            spriteBatch.DrawString(capStyle, btnCaption, captionPos + new Vector2(-2, 0), Color.Brown * 0.3f);
            spriteBatch.DrawString(capStyle, btnCaption, captionPos + new Vector2(0, 2), Color.Brown * 0.3f);
            spriteBatch.DrawString(capStyle, btnCaption, captionPos + new Vector2(0, -2), Color.Brown * 0.3f);
            
            // draw caption on top of button
            spriteBatch.DrawString(capStyle, btnCaption, captionPos, Color.White);
        }
    }
}
