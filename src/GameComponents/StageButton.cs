/*
 * Provides a clickable, scaled sprite button with two captions, one near its top and one near its
 * bottom. StartUp stores the textures and computes the pixel size as texture size times scale.
 * setPosition then builds the hit rectangle and centres both captions. Caption positions depend on
 * the caption text, so they have to be recomputed after a caption changes, which CheckUnlock does.
 * Each frame, Update raises the click event when a left click lands inside the rectangle, and Draw
 * lays the shadow texture over the button when it is locked or in the Normal state, then draws
 * each caption with a soft outline.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;

namespace Experiment_626.GameComponents
{
    class StageButton
    {

        Texture2D buttonTexture;
        Texture2D shadowTexture;
        SpriteFont capStyle;
        Vector2 captionPos;
        Vector2 captionPos2;
        InputProcessor input;
        Rectangle btnRec;
        Vector2 originPos;
        Vector2 buttonPos;
        float scaleX;
        float scaleY;
        string btnCap;
        string btnCap2;

        int btnHeight;
        int btnWidth;
        /// <summary>
        /// Only Update and the public setter change this, and Update only ever sets Pressed.
        /// </summary>
        GameButtonState btnState = GameButtonState.Normal;

        bool isLocked;

        /// <summary>
        /// Backing delegate for onClick. It stays null until a handler is added, which is why
        /// Update checks it before invoking.
        /// </summary>
        EventHandler Click;

        public string btnCaption { get { return btnCap; } set { btnCap = value; } }
        public string btnCaption2 { get { return btnCap2; } set { btnCap2 = value; } }
        public bool locked { get { return isLocked; } set { isLocked = value; } }
        public event EventHandler onClick
        {
            add { Click += value; }
            remove { Click -= value; }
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

        public StageButton(InputProcessor input, Texture2D buttonTexture, Texture2D shadowTexture, int posX, int posY, SpriteFont capStyle, String btnCaption, String btnCaption2)
        {
            // A scale of 1 makes the button's pixel size equal to the texture size.
            StartUp(input, buttonTexture, shadowTexture, posX, posY, 1, 1, capStyle, btnCaption, btnCaption2);
        }

        public StageButton(InputProcessor input, Texture2D buttonTexture, Texture2D shadowTexture, int posX, int posY, float scaleX, float scaleY, SpriteFont capStyle, string btnCaption, string btnCaption2)
        {
            StartUp(input, buttonTexture, shadowTexture, posX, posY, scaleX, scaleY, capStyle, btnCaption, btnCaption2);
        }

        public void StartUp(InputProcessor input, Texture2D buttonTexture, Texture2D shadowTexture, int posX, int posY, float scaleX, float scaleY, SpriteFont capStyle, String btnCaption, String btnCaption2)
        {
            this.input = input;
            this.buttonTexture = buttonTexture;
            this.shadowTexture = shadowTexture;
            this.scaleX = scaleX;
            this.scaleY = scaleY;
            this.btnCaption = btnCaption;
            this.btnCaption2 = btnCaption2;
            // Convert.ToInt32 rounds half to even rather than truncating. For example, a texture
            // width of 101 at scale 1.5 gives 151.5, which becomes 152.
            btnHeight = Convert.ToInt32(buttonTexture.Height * scaleY);
            btnWidth = Convert.ToInt32(buttonTexture.Width * scaleX);
            this.capStyle = capStyle;
            // setPosition measures both captions with capStyle, so it must run after the font and
            // captions are assigned.
            setPosition(posX, posY);
        }

        public void setPosition(int x, int y)
        {
            originPos = new Vector2(0, 0);
            buttonPos.X = x;
            buttonPos.Y = y;
            btnRec = new Rectangle(x, y, btnWidth, btnHeight);
            // Centres the caption as left edge + half the button width − half the text width. For
            // example, a button at x=100 that is 200 wide with an 80-wide caption puts the text at
            // 100 + 100 − 40 = 160. btnWidth/2 is integer division, so a width of 201 gives 100.
            captionPos.X = buttonPos.X + ((btnWidth / 2) - capStyle.MeasureString(btnCaption).X / 2);
            captionPos.Y = buttonPos.Y + 25;

            captionPos2.X = buttonPos.X + ((btnWidth / 2) - capStyle.MeasureString(btnCaption2).X / 2);
            // The second caption sits 100 px above the button's bottom edge, while the first sits
            // 25 px below its top.
            captionPos2.Y = buttonPos.Y + btnHeight - 100;
        }

        public void setPosition(Vector2 position)
        {
            originPos = new Vector2(0, 0);
            buttonPos.X = position.X;
            buttonPos.Y = position.Y;
            // Convert.ToInt16 rounds the float to the nearest short and throws OverflowException
            // outside roughly ±32767, unlike the int overload above.
            btnRec = new Rectangle(Convert.ToInt16(position.X), Convert.ToInt16(position.Y), btnWidth, btnHeight);
            captionPos.X = buttonPos.X + ((btnWidth / 2) - capStyle.MeasureString(btnCaption).X / 2);
            captionPos.Y = buttonPos.Y + 25;

            captionPos2.X = buttonPos.X + ((btnWidth / 2) - capStyle.MeasureString(btnCaption2).X / 2);
            captionPos2.Y = buttonPos.Y + btnHeight - 100;
        }

        public void Update(GameTime gameTime)
        {
            // Hit-testing uses the current mouse position. Deciding whether a click happened this
            // frame is left to the input processor.
            bool isMouseOver = btnRec.Contains(input.CurrentMouseState.X, input.CurrentMouseState.Y);
            if (isMouseOver)
            {
                if (input.isLeftMouseClicked())
                {
                    btnState = GameButtonState.Pressed;
                    // The event is raised only when at least one handler is subscribed. The state
                    // still becomes Pressed either way.
                    if (Click != null)
                        Click(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// A locked button has its captions replaced with "Locked" and "0", and nothing here
        /// restores them if it is later unlocked. setPosition runs in every case, so the centring
        /// matches the current caption widths.
        /// </summary>
        public void CheckUnlock()
        {
            if (locked)
            {
                btnCaption = "Locked";
                btnCaption2 = "0";
            }
            setPosition(buttonPos);
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // The base texture is drawn with a top-left origin and the button's scale. The shadow
            // uses the same transform, so it overlays the base exactly.
            spriteBatch.Draw(buttonTexture, buttonPos, null, Color.White, 0, originPos, new Vector2(scaleX, scaleY), SpriteEffects.None, 0);
            // A locked button always gets the shadow. An unlocked one gets it only in the Normal
            // state, so MouseOver and Pressed show the bare texture as a highlight.
            if (locked)
                spriteBatch.Draw(shadowTexture, buttonPos, null, Color.White, 0, originPos, new Vector2(scaleX, scaleY), SpriteEffects.None, 0);
            else
            {
                switch (btnState)
                {
                    case GameButtonState.Normal:
                        spriteBatch.Draw(shadowTexture, buttonPos, null, Color.White, 0, originPos, new Vector2(scaleX, scaleY), SpriteEffects.None, 0);
                        break;
                    default:
                        break;
                }
            }

            // Builds a soft outline: a 40% black drop shadow offset by (2,2), then four
            // translucent brown copies offset 2 px in each direction, and finally the white text
            // on top. Later draws cover earlier ones, so this order matters.
            spriteBatch.DrawString(capStyle, btnCaption, captionPos + new Vector2(2, 2), Color.Black * 0.4f);
            spriteBatch.DrawString(capStyle, btnCaption, captionPos + new Vector2(2, 0), Color.Brown * 0.3f);
            spriteBatch.DrawString(capStyle, btnCaption, captionPos + new Vector2(-2, 0), Color.Brown * 0.3f);
            spriteBatch.DrawString(capStyle, btnCaption, captionPos + new Vector2(0, 2), Color.Brown * 0.3f);
            spriteBatch.DrawString(capStyle, btnCaption, captionPos + new Vector2(0, -2), Color.Brown * 0.3f);
            spriteBatch.DrawString(capStyle, btnCaption, captionPos, Color.White);

            // Applies the same outline sequence to the second caption at its own position.
            spriteBatch.DrawString(capStyle, btnCaption2, captionPos2 + new Vector2(2, 2), Color.Black * 0.4f);
            spriteBatch.DrawString(capStyle, btnCaption2, captionPos2 + new Vector2(2, 0), Color.Brown * 0.3f);
            spriteBatch.DrawString(capStyle, btnCaption2, captionPos2 + new Vector2(-2, 0), Color.Brown * 0.3f);
            spriteBatch.DrawString(capStyle, btnCaption2, captionPos2 + new Vector2(0, 2), Color.Brown * 0.3f);
            spriteBatch.DrawString(capStyle, btnCaption2, captionPos2 + new Vector2(0, -2), Color.Brown * 0.3f);
            spriteBatch.DrawString(capStyle, btnCaption2, captionPos2, Color.White);


        }
    }

}
