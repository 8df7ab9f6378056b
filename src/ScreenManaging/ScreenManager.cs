/*
 * Central game component that owns the shared assets, audio, players and save file, and routes
 * each frame either to one menu-style screen or to the list of gameplay screens. When
 * SpecialScreenState is anything but None, Update runs only that menu screen and Draw layers it
 * over the gameplay screens. Otherwise every gameplay screen marked isDrawn is updated and drawn,
 * and the particle engine advances alongside each active one. The constructor loads any existing
 * save and builds the menu screens. LoadContent then loads fonts, textures and sounds before each
 * screen's LoadContent, and the audio helpers act on one current music instance.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using System;
using System.Linq;
using System.Collections.Generic;
using Experiment_626.GameComponents;
using Experiment_626.GameScreens;
using Experiment_626.PlayObjects;

namespace Experiment_626.ScreenManaging
{
    public class ScreenManager : DrawableGameComponent
    {
        /// <summary>
        /// Filled with tracks BGM1 to BGM4 in LoadContent, so indices 0 to 3 are valid for
        /// PlayBGM(int).
        /// </summary>
        List<SoundEffect> bgm = new List<SoundEffect>();
        SoundEffect winSound;
        SoundEffect loseSound;
        SoundEffect collideSound;

        /// <summary>
        /// Gameplay screens in the order they were added; Draw walks them in this order, so later
        /// screens end up on top.
        /// </summary>
        List<GameScreen> gameScrns = new List<GameScreen>();
        /// <summary>
        /// Scratch list rebuilt at the start of each Update with the screens whose isDrawn is set.
        /// </summary>
        List<GameScreen> scrnsNeedUpdate = new List<GameScreen>();
        /// <summary>
        /// After a gameplay Update this refers to the drawn screen that comes first in gameScrns,
        /// because that one is processed last.
        /// </summary>
        GameScreen currentScrn;
        SoundEffectInstance bgmInstance;
        SoundEffectInstance soundEffectInstance;
        SoundEffectInstance collideInstance;
        /// <summary>
        /// Stored music level; SetTempBGMVolume changes only the playing instance, and
        /// RestoreBGMVolume returns to this value.
        /// </summary>
        float bgmVolume = 0.5f;
        /// <summary>
        /// Index into bgm of the last chosen track; the random PlayBGM overload never picks it
        /// twice in a row.
        /// </summary>
        int soundIndex;

        //Services
        ParticleEngine particleEngine;
        ContentManager content;
        SpriteBatch spriteBatch;
        SpriteFont defaultFont;
        SpriteFont bigFont;

        Texture2D dimTexture;
        Dictionary<string, Texture2D> gameTextures;

        List<TopScreen> menuScreens;

        //Game Components
        InputProcessor input;
        Player player1;
        Player player2;
        FontEffects fontEffect;
        SpecialScreen specialScreen;
        /// <summary>
        /// Set through DoTransition and cleared at the end of doTransition.
        /// </summary>
        bool isTransitioning;

        public bool saveExists;
        /// <summary>
        /// Save path shared by the constructor, SaveFile and LoadFile.
        /// </summary>
        public string fileName = "SaveFile.sav";
        /// <summary>
        /// Set only when a save was found at construction time.
        /// </summary>
        public bool resumable = false;
        public bool onBGM = true;
        public string loseMessage { get; set; }

        public ScreenManager( Game game, InputProcessor input )
            : base( game )
        {
            this.input = input;
            player1 = new Player( "Player 1" );
            player2 = new Player( "Player 2" );
            // This entry only stays when no save file exists, because LoadFile below replaces
            // player1 with the saved one.
            player1.Highscore.Add( 0 );
            fontEffect = new FontEffects();
            isTransitioning = false;
            specialScreen = SpecialScreen.Menu;
            gameTextures = new Dictionary<string, Texture2D>();

            string errorMsg = "";
            saveExists = SaveLoad.FileExists( fileName, ref errorMsg );

            if ( saveExists )
            {
                LoadFile();
                resumable = true;
            }

            // Update and Draw index this list with the SpecialScreen values, so adding or reordering
            // entries must match them.
            menuScreens = new List<TopScreen>();
            menuScreens.Add( new MainMenu( game, this ) );
            menuScreens.Add( new PauseScreen( game, this ) );
            menuScreens.Add( new WinScreen( game, this ) );
            menuScreens.Add( new LoseScreen( game, this ) );
            menuScreens.Add( new StageSelect( game, this, 10, 3 ) );
        }

        #region Propeties
        public ParticleEngine PEngine
        {
            get { return particleEngine; }
            set { particleEngine = value; }
        }

        public FontEffects FontEffect
        {
            get { return fontEffect; }
        }

        public GameScreen CurrentScreen
        {
            get { return currentScrn; }
            set { currentScrn = value; }
        }

        public bool DoTransition
        {
            get { return isTransitioning; }
            set { isTransitioning = value; }
        }

        public Dictionary<string, Texture2D> GameTextures
        {
            get { return gameTextures; }
        }

        public SpecialScreen SpecialScreenState
        {
            set { specialScreen = value; }
            get { return specialScreen; }
        }

        public SpriteBatch SpriteBatch
        {
            get { return spriteBatch; }
        }

        public Player Player1
        {
            get { return player1; }
            set { player1 = value; }
        }

        public Player Player2
        {
            get { return player2; }
            set { player2 = value; }
        }

        public SpriteFont DefaultFont
        {
            get { return defaultFont; }
        }

        public SpriteFont BigFont
        {
            get { return bigFont; }
        }

        public InputProcessor Input
        {
            // Looks the InputProcessor up in Game.Services on every access instead of returning
            // the instance passed to the constructor.
            get { return (InputProcessor)( Game.Services.GetService( typeof( InputProcessor ) ) ); }
        }

        public ContentManager Content
        {
            get { return content; }
        }
        #endregion

        public override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
            content = Game.Content;
            spriteBatch = new SpriteBatch( GraphicsDevice );

            /*** Load services ***/
            defaultFont = content.Load<SpriteFont>( "GameAssets/GameDefaultFont" );
            bigFont = content.Load<SpriteFont>( "GameAssets/GameDefaultFontBig" );


            /*** Load textures ***/

            //main background stuffs
            gameTextures.Add( "Background", content.Load<Texture2D>( "GameAssets/Background" ) );
            // Dictionary.Add throws on a repeated key, so LoadContent can only run again after
            // UnloadContent has cleared gameTextures.
            gameTextures.Add( "Cloud", content.Load<Texture2D>( "GameAssets/Cloud" ) );
            gameTextures.Add( "ButtonShadow", content.Load<Texture2D>( "GameAssets/Button/Button_Down" ) );
            gameTextures.Add( "Button", content.Load<Texture2D>( "GameAssets/Button/Button" ) );
            gameTextures.Add( "IconNew", content.Load<Texture2D>( "GameAssets/Button/New" ) );
            gameTextures.Add( "IconNewAfter", content.Load<Texture2D>( "GameAssets/Button/New_After" ) );
            gameTextures.Add( "IconMenu", content.Load<Texture2D>( "GameAssets/Button/Menu" ) );
            gameTextures.Add( "IconMenuAfter", content.Load<Texture2D>( "GameAssets/Button/Menu_After" ) );
            gameTextures.Add( "IconQuit", content.Load<Texture2D>( "GameAssets/Button/Quit" ) );
            gameTextures.Add( "IconQuitAfter", content.Load<Texture2D>( "GameAssets/Button/Quit_After" ) );
            gameTextures.Add( "IconChallenge", content.Load<Texture2D>( "GameAssets/Button/Duo" ) );
            gameTextures.Add( "IconChallengeAfter", content.Load<Texture2D>( "GameAssets/Button/Duo_After" ) );
            gameTextures.Add( "IconHighscore", content.Load<Texture2D>( "GameAssets/Button/High" ) );
            gameTextures.Add( "IconHighscoreAfter", content.Load<Texture2D>( "GameAssets/Button/high_After" ) );
            gameTextures.Add( "IconMulti", content.Load<Texture2D>( "GameAssets/Button/Multi" ) );
            gameTextures.Add( "IconMultiAfter", content.Load<Texture2D>( "GameAssets/Button/Multi_After" ) );
            gameTextures.Add( "NextIcon", content.Load<Texture2D>( "GameAssets/Button/Next" ) );
            gameTextures.Add( "BackIcon", content.Load<Texture2D>( "GameAssets/Button/Back" ) );
            //Play screen stuffs
            gameTextures.Add( "Star", content.Load<Texture2D>( "img/star" ) );
            gameTextures.Add( "Mud", content.Load<Texture2D>( "img/mud" ) );
            gameTextures.Add( "Main", content.Load<Texture2D>( "GameAssets/MainOfficial" ) );

            //Create champion particleEngine
            List<Texture2D> textures = new List<Texture2D>();
            // GenerateNewParticle picks one of these six textures at random for each particle.
            textures.Add( Content.Load<Texture2D>( "GameAssets/Particles/Aster" ) );
            textures.Add( Content.Load<Texture2D>( "GameAssets/Particles/Square" ) );
            textures.Add( Content.Load<Texture2D>( "GameAssets/Particles/DiamondBig" ) );
            textures.Add( Content.Load<Texture2D>( "GameAssets/Particles/Cross" ) );
            textures.Add( Content.Load<Texture2D>( "GameAssets/Particles/Cloud" ) );
            textures.Add( Content.Load<Texture2D>( "GameAssets/Particles/StarBig" ) );
            // Created here rather than in the constructor, so PEngine is null until LoadContent
            // has run, and Update and Draw both call it.
            particleEngine = new ParticleEngine( textures, new Vector2( 400, 240 ), 1f );

            Scoop.InitTextures( Content );
            // Cone's constructor reads the texture set here, so this must run before any cone is
            // built.
            Cone.InitTexture( Content );
            Pebble.InitTexture( Content );
            Artifact.InitTextures( Content );

            //Dimming texture
            dimTexture = new Texture2D( GraphicsDevice, 1, 1 );
            // A single black pixel that dimScreen and doTransition stretch over rectangles and
            // fade with an alpha-scaled tint.
            dimTexture.SetData( new Color[] { Color.Black } );

            /*** Load SFX ***/
            for ( int i = 1; i < 5; i++ )
                bgm.Add( Content.Load<SoundEffect>( "GameAssets/Sound/BGM" + i ) );
            winSound = Content.Load<SoundEffect>( "GameAssets/Sound/Win" );
            loseSound = Content.Load<SoundEffect>( "GameAssets/Sound/Lose" );
            collideSound = Content.Load<SoundEffect>( "GameAssets/Sound/WhackNew" );
            collideInstance = collideSound.CreateInstance();

            collideInstance.Volume = bgmVolume;

            // Screens load after the shared assets above, so fonts and gameTextures are already
            // filled when their own LoadContent runs.
            foreach ( GameScreen s in gameScrns )
                s.LoadContent();

            for ( int i = 0; i < menuScreens.Count; i++ )
                menuScreens[i].LoadContent();

            PlayBGM( 2 );
            // PlayBGM(int) does not record its index, so it is stored here to keep the random
            // overload from repeating track 2 next.
            soundIndex = 2;

            base.LoadContent();
        }

        public void PlayEffectSound( int type )
        {
            // type is compared against the soundEffect enum values cast to int; any other value
            // plays nothing.
            switch ( type )
            {
                case (int)soundEffect.Win:
                    // Releasing the previous win or lose instance before creating a new one keeps
                    // only one of them held at a time.
                    if ( soundEffectInstance != null )
                        soundEffectInstance.Dispose();
                    soundEffectInstance = winSound.CreateInstance();
                    soundEffectInstance.Volume = 0.3f;
                    soundEffectInstance.Play();
                    break;
                case (int)soundEffect.Lose:
                    if ( soundEffectInstance != null )
                        soundEffectInstance.Dispose();
                    soundEffectInstance = loseSound.CreateInstance();
                    soundEffectInstance.Volume = 0.3f;
                    soundEffectInstance.Play();
                    break;
                case (int)soundEffect.Collide:
                    // Collision uses fire-and-forget playback at the effect's default volume, so
                    // overlapping hits can sound together.
                    collideSound.Play();
                    break;
                default:
                    break;
            }
        }

        public void PlayBGM()
        {
            int selected;
            Random r = new Random();
            if ( bgmInstance != null )
            {
                bgmInstance.Stop();
                bgmInstance.Dispose();
            }

            selected = r.Next( bgm.Count );
            // Retries until the pick differs from the previous track. For example, with soundIndex
            // 2 and four tracks a draw of 2 is rejected and 0, 1 or 3 is kept. This needs at least
            // two tracks whenever soundIndex is a valid index, or the loop never exits.
            while ( soundIndex == selected )
            {
                selected = r.Next( bgm.Count );
            }

            soundIndex = selected;

            bgmInstance = bgm.ElementAt( soundIndex ).CreateInstance();
            bgmInstance.Volume = bgmVolume;
            bgmInstance.IsLooped = true;
            bgmInstance.Play();
        }

        public void PlayBGM( int index )
        {
            if ( bgmInstance != null )
            {
                bgmInstance.Stop();
                bgmInstance.Dispose();
            }

            // index must be below bgm.Count, or ElementAt throws; soundIndex is left unchanged.
            bgmInstance = bgm.ElementAt( index ).CreateInstance();
            bgmInstance.Volume = bgmVolume;
            bgmInstance.IsLooped = true;
            bgmInstance.Play();
        }

        public void SetBGMVolume( float volume )
        {
            bgmVolume = volume;
            // Like the other volume and playback helpers, this assumes a track has been started,
            // which LoadContent does.
            bgmInstance.Volume = bgmVolume;
        }

        public void SetTempBGMVolume( float volume )
        {
            // Does not touch bgmVolume, so RestoreBGMVolume can undo it.
            bgmInstance.Volume = volume;
        }

        public void RestoreBGMVolume()
        {
            bgmInstance.Volume = bgmVolume;
        }

        public void PauseBGM()
        {
            bgmInstance.Pause();
        }

        public void StopBGM()
        {
            bgmInstance.Stop();
        }

        public void ToggleBGM()
        {
            // Turning music back on starts a newly chosen, different track through PlayBGM()
            // rather than resuming the stopped one.
            if ( onBGM )
                bgmInstance.Stop();
            else
                PlayBGM();

            onBGM = !onBGM;
        }

        protected override void UnloadContent()
        {
            foreach ( GameScreen s in gameScrns )
                s.UnloadContent();

            for ( int i = 0; i < menuScreens.Count; i++ )
                menuScreens[i].UnloadContent();

            // Clearing lets a later LoadContent add the same keys again.
            gameTextures.Clear();
            base.UnloadContent();
        }

        public override void Update( GameTime gameTime )
        {
            scrnsNeedUpdate.Clear();

            //check which screen need updating
            foreach ( GameScreen s in gameScrns )
            {
                // Collected in list order so the loop below can take them from the end.
                if ( s.isDrawn == true )
                    scrnsNeedUpdate.Add( s );
            }

            // While a menu-style screen is shown, gameplay screens get no Update at all, and the
            // menu itself is skipped while its isTransitioning flag is set.
            if ( specialScreen != SpecialScreen.None )
            {
                //if special
                if ( !menuScreens[(int)specialScreen].isTransitioning )
                    menuScreens[(int)specialScreen].Update( gameTime );
            }
            else
            {
                //Update from background to foreground
                while ( scrnsNeedUpdate.Count > 0 )
                {
                    // Taking from the end handles later-added screens first. disposeScreen also
                    // removes from this list, so a screen disposed during another screen's Update
                    // is not updated afterwards.
                    currentScrn = scrnsNeedUpdate[scrnsNeedUpdate.Count - 1];
                    scrnsNeedUpdate.RemoveAt( scrnsNeedUpdate.Count - 1 );

                    if ( currentScrn.isActive )
                    {
                        // The particle engine advances once per active screen, so two active
                        // screens make it spawn twice and count its burst down twice as fast in
                        // one frame.
                        PEngine.Update( gameTime );
                        currentScrn.Update( gameTime );
                    }
                }
            }

            base.Update( gameTime );
        }

        public override void Draw( GameTime gameTime )
        {
            // Only the colour target is cleared; depth and stencil are left alone.
            GraphicsDevice.Clear( ClearOptions.Target, Color.CornflowerBlue, 0, 0 );

            spriteBatch.Begin();
            spriteBatch.Draw( gameTextures["Background"], new Vector2( 0, 0 ), Color.White );
            spriteBatch.End();

            //check which screen need updating
            foreach ( GameScreen s in gameScrns )
            {
                if ( s.isDrawn == true )
                {
                    //Run particle engine 
                    PEngine.Draw( spriteBatch );
                    // Particles are drawn before each screen, so they appear beneath its content,
                    // and they are drawn again for every drawn screen.
                    s.Draw( gameTime, spriteBatch );
                }
            }

            spriteBatch.Begin();
            // Drawn after the gameplay screens and before any menu screen, so it covers the former
            // and sits under the latter.
            spriteBatch.Draw( gameTextures["Cloud"], new Vector2( 295, 0 ), Color.White );
            spriteBatch.End();

            // Menu screens are drawn even while transitioning, unlike Update, which skips them
            // then.
            if ( specialScreen != SpecialScreen.None )
            {
                //if special
                    switch ( specialScreen )
                    {
                        case SpecialScreen.Menu:
                            menuScreens[(int)SpecialScreen.Menu].Draw( gameTime, spriteBatch );
                            break;
                        case SpecialScreen.Pause:
                            // Pause, Win and Lose darken the scene beneath before drawing; Menu
                            // and StageSelect draw straight over it.
                            dimScreen( 0.7f );
                            menuScreens[(int)SpecialScreen.Pause].Draw( gameTime,spriteBatch );
                            break;
                        case SpecialScreen.Win:
                            dimScreen( 0.7f );
                            menuScreens[(int)SpecialScreen.Win].Draw( gameTime, spriteBatch );
                            break;
                        case SpecialScreen.Lose:
                            dimScreen( 0.7f );
                            menuScreens[(int)SpecialScreen.Lose].Draw( gameTime, spriteBatch );
                            break;
                        case SpecialScreen.StageSelect:
                            menuScreens[(int)SpecialScreen.StageSelect].Draw( gameTime, spriteBatch );
                            break;
                    }
            }

            base.Draw( gameTime );
        }

        public void CheckLockedStages()
        {
            // The cast assumes the StageSelect slot holds a StageSelect, as the constructor
            // arranges.
            StageSelect stageSelect = (StageSelect)menuScreens[(int)SpecialScreen.StageSelect];

            stageSelect.LoadStages();
            // Putting the same instance back keeps the slot that SpecialScreen.StageSelect maps to.
            menuScreens.RemoveAt( (int)SpecialScreen.StageSelect );
            menuScreens.Insert( (int)SpecialScreen.StageSelect, stageSelect );
        }

        public void SaveFile()
        {
            string errorMsg = "";
            // Only player1 is written.
            SaveLoad.Write<Player>( player1, fileName, ref errorMsg );
        }

        public void LoadFile()
        {
            string errorMsg = "";
            if ( SaveLoad.FileExists( fileName, ref errorMsg ) )
            {
                // Replaces the whole Player object, including its Highscore list.
                player1 = SaveLoad.Read<Player>( fileName, ref errorMsg );
            }
        }

        public void moveToScreen( string screenName )
        {
            bool found = false;
            for ( int i = 0; i < gameScrns.Count; i++ )
            {
                // Every screen whose name matches, ignoring case, is reset. No match, such as Stage
                // 11's next screen "Menu", opens the main menu.
                if ( gameScrns[i].screenName.Equals( screenName, System.StringComparison.CurrentCultureIgnoreCase ) )
                {
                    // A matched screen is reset, but specialScreen is left as it is, so a menu
                    // screen that is showing stays in front.
                    gameScrns[i].ResetActive();
                    found = true;
                }
            }
            if ( !found )
                specialScreen = SpecialScreen.Menu;
        }

        public void disposeScreen( GameScreen screen )
        {
            screen.UnloadContent();
            gameScrns.Remove( screen );
            scrnsNeedUpdate.Remove( screen );
        }

        public void addScreen( GameScreen screen )
        {
            // Content is loaded first so the screen is ready by its first Update or Draw; being
            // appended, it draws above existing screens.
            screen.LoadContent();
            gameScrns.Add( screen );
        }

        public void dimScreen( float alpha )
        {
            // Covers the whole viewport inside its own Begin and End, so call it outside any open
            // batch; an alpha of 0.7 leaves 30% of the scene showing.
            Viewport viewport = GraphicsDevice.Viewport;
            spriteBatch.Begin();
            spriteBatch.Draw( dimTexture, new Rectangle( 0, 0, viewport.Width, viewport.Height ), Color.Black * alpha );
            spriteBatch.End();
        }

        public void doTransition()
        {
            //dimming purpose
            Viewport viewport = GraphicsDevice.Viewport;
            float alpha = 0;
            spriteBatch.Begin();
            // Draws centred squares that grow in steps of 100 while alpha rises by 0.01 each, then
            // shrink while alpha falls. With an 800-pixel-wide viewport, the first loop draws
            // sizes 0 to 700 at alpha 0.01 to 0.08. The second draws 800 down to 100 at 0.07 down
            // to about 0. Overlapping squares stack, so the centre ends darkest.
            for ( int i = 0; i < viewport.Width; i += 100 )
            {
                alpha += 0.01f;
                spriteBatch.Draw( dimTexture,
                                   new Rectangle( viewport.Width / 2 - i / 2, viewport.Height / 2 - i / 2, i, i ), Color.Black * alpha );
            }
            for ( int i = viewport.Width; i > 0; i -= 100 )
            {
                alpha -= 0.01f;
                spriteBatch.Draw( dimTexture,
                                   new Rectangle( viewport.Width / 2 - i / 2, viewport.Height / 2 - i / 2, i, i ), Color.Black * alpha );
            }
            spriteBatch.End();

            // All squares are drawn in this one call, so the effect lasts a single frame before
            // the flag is cleared.
            isTransitioning = false;
        }
    }
}
