using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Linq;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Xunit;
using Experiment_626.GameComponents;
using Experiment_626.GameScreens;
using Experiment_626.PlayObjects;
using Experiment_626.ScreenManaging;

namespace Experiment_626.Tests
{
    public class MenuTests
    {
        static List<Button> Buttons(Play play)
        {
            return Play.Field<List<Button>>(play.Menu<MainMenu>(SpecialScreen.Menu), "buttons");
        }

        static SoundState Music(Play play)
        {
            return Play.Field<SoundEffectInstance>(play.Manager, "bgmInstance").State;
        }

        [Fact]
        public void StartsOnTheMainMenuWithMusicAndElevenStages()
        {
            Play play = new Play();
            play.Game.RunOneFrame();

            Assert.Equal(SpecialScreen.Menu, play.Manager.SpecialScreenState);
            Assert.Equal(new[] { "Resume Game", "New Game", "Select Stage", "Toggle BGM", "Quit Game" }, Buttons(play).Select(b => Play.Field<string>(b, "btnCaption")));
            Assert.True(Buttons(play)[0].disabled);
            Assert.Equal(GameButtonState.MouseOver, Buttons(play)[1].BtnState);
            Assert.Equal(SoundState.Playing, Music(play));
            Assert.Equal(Enumerable.Range(1, 11).Select(i => "Stage " + i), Play.Field<List<GameScreen>>(play.Manager, "gameScrns").Select(s => s.screenName));
        }

        [Fact]
        public void ArrowsSkipTheDisabledResumeAndWrapAndAClickConfirms()
        {
            Play play = new Play();
            MainMenu menu = play.Menu<MainMenu>(SpecialScreen.Menu);

            play.Press(Keys.Down);
            Assert.Equal(2, menu.buttonIndex);
            play.Press(Keys.Up);
            play.Press(Keys.Up);
            Assert.Equal(4, menu.buttonIndex);
            play.Press(Keys.Down);
            Assert.Equal(1, menu.buttonIndex);

            play.Click(Buttons(play)[2].ButtonPosition + new Microsoft.Xna.Framework.Vector2(10, 10));
            Assert.Equal(SpecialScreen.StageSelect, play.Manager.SpecialScreenState);
            play.Press(Keys.Escape);
            Assert.Equal(1, menu.buttonIndex);
        }

        [Fact]
        public void NewGameSavesAndOpensStage1WhoseScoopDropsAfterTheCountdown()
        {
            Play play = new Play();
            GameScreen stage = play.Stage(1);

            play.Press(Keys.Enter);

            Assert.Equal(SpecialScreen.None, play.Manager.SpecialScreenState);
            Assert.True(stage.isActive && stage.isDrawn);
            Assert.True(IsolatedStorageFile.GetUserStoreForDomain().FileExists("SaveFile.sav"));
            Scoop scoop = Play.Field<List<Scoop>>(stage, "scoops").Single();
            float start = scoop.scoopBody.Position.Y;
            play.Frames(199);
            Assert.Equal(start, scoop.scoopBody.Position.Y);
            play.Frames(60);
            Assert.True(scoop.scoopBody.Position.Y > start);
        }

        [Fact]
        public void ToggleBgmStopsAndStartsTheMusicInTheMenuAndThePauseScreen()
        {
            Play play = new Play();
            MainMenu menu = play.Menu<MainMenu>(SpecialScreen.Menu);

            play.Choose(menu, 3);
            Assert.Equal(SoundState.Stopped, Music(play));
            play.Choose(menu, 3);
            Assert.Equal(SoundState.Playing, Music(play));

            play.Choose(menu, 1);
            play.Press(Keys.Escape);
            Assert.Equal(SpecialScreen.Pause, play.Manager.SpecialScreenState);
            play.Choose(play.Menu<TopScreen>(SpecialScreen.Pause), 2);
            Assert.Equal(SoundState.Stopped, Music(play));
        }

        [Fact]
        public void QuitGameClosesTheGame()
        {
            Play play = new Play();
            bool exiting = false;
            play.Game.Exiting += (sender, e) => exiting = true;

            play.Press(Keys.Up);
            play.Press(Keys.Enter);
            play.Game.RunOneFrame();

            Assert.True(exiting);
        }

        [Fact]
        public void ResumeGameOpensTheNewestStageOfTheSaveOnceTheGameStartsAgain()
        {
            Play play = new Play(Play.Save(3, 500, 700, 0));

            Assert.False(Buttons(play)[0].disabled);
            Assert.Equal(0, play.Menu<MainMenu>(SpecialScreen.Menu).buttonIndex);
            play.Press(Keys.Enter);

            Assert.Equal(SpecialScreen.None, play.Manager.SpecialScreenState);
            Assert.True(play.Stage(3).isActive);
            Assert.Equal(3, play.Manager.Player1.CurrentLevel);
        }

        [Fact]
        public void NewGameOverASaveLeavesTheHighlightOnResumeGame()
        {
            Play play = new Play(Play.Save(3, 500, 700, 0));
            MainMenu menu = play.Menu<MainMenu>(SpecialScreen.Menu);
            play.Choose(menu, 1);
            play.Press(Keys.Escape);
            play.Choose(play.Menu<TopScreen>(SpecialScreen.Pause), 3);
            Assert.Equal(0, menu.buttonIndex);
        }
    }
}
