using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace Experiment_626.GameComponents
{
    /// <summary>
    /// This class is used to manage animation effects on the
    /// fonts/text displayed on the screen.
    /// </summary>
    public class FontEffects
    {
        /// <summary>
        /// drawPosition is the base for the shadow copies, always one pixel down and right of
        /// fontPosition.
        /// </summary>
        private Vector2 drawPosition;
        public Vector2 fontPosition { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="FontEffects"/> class.
        /// </summary>
        public FontEffects()
        {
            fontPosition = new Vector2(0, 0);
            drawPosition = fontPosition;
        }

        /// <summary>
        /// Sets the position for the FontEffects class.
        /// </summary>
        /// <param name="newPos">The position new Vector2 position.</param>
        /// <param name="fontShadows">The fontShadows Number of times to draw on top of each other.</param>
        public void SetFontPosition(Vector2 newPos, int fontShadows)
        {
            fontPosition = newPos;
            drawPosition = fontPosition + new Vector2(1, 1);
        }

        /// <summary>
        /// Draws the specified SpriteBatch, given them position, specific font, shadows, colors,
        /// Alpha, and ShadowAlpha.
        /// </summary>
        /// <param name="sb">The SpriteBatch.</param>
        /// <param name="fontPosition">The font's Position.</param>
        /// <param name="fontStyle">The font type.</param>
        /// <param name="fontShadows">number of times to draw on top of each other.</param>
        /// <param name="fontColor">The font's Color.</param>
        /// <param name="shadowColor">The shadow color.</param>
        /// <param name="fontAlpha">The font's Alpha brightness.</param>
        /// <param name="shadowAlpha">The shadow's Alpha brightness.</param>
        /// <param name="text">The text to draw.</param>
        public void Draw(SpriteBatch sb, Vector2 fontPosition, SpriteFont fontStyle, int fontShadows, Color fontColor, Color shadowColor, float fontAlpha, float shadowAlpha, string text)
        {
            // The parameter hides the property of the same name. SetFontPosition copies it into
            // the property, which the final draw reads through this.fontPosition.
            SetFontPosition(fontPosition, fontShadows);
            // Draws fontShadows - 1 shadow copies, each i pixels further down-right of
            // drawPosition. A value of 4 gives copies at +1, +2 and +3 pixels; 0 or 1 gives no
            // shadow.
            for (int i = 0; i < fontShadows - 1; i++)
                sb.DrawString(fontStyle, text, drawPosition + new Vector2(i, i), shadowColor * shadowAlpha);
            // The main text is drawn last so it sits above every shadow copy.
            sb.DrawString(fontStyle, text, this.fontPosition, fontColor * fontAlpha);
        }
    }
}
