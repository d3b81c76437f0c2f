/*
 * Steps through scene loading, phone controls, the HUD and the end panel using Game commands and
 * status lines.
 */
using Example;
using UI;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void SplashLoadsTheMenuAfterItsDelayAndPlayLoadsTheGame()
        {
            var game = new Game();
            Assert.Equal("scene: Splash", game.Line("scene: "));
            game.Do("wait 1");
            Assert.Equal("scene: Splash", game.Line("scene: "));
            // The splash stays for 1 s and has moved to the main menu by 1.7 s.
            game.Do("wait 0.7");
            Assert.Equal("scene: Main Menu", game.Line("scene: "));
            game.Do("play", "wait 0");
            Assert.Equal("scene: Game", game.Line("scene: "));
        }

        [Fact]
        public void LoadSceneMenuItemLoadsTheLoadersScene()
        {
            var game = new Game();
            game.Do("menu Load Scene", "wait 0");
            Assert.Equal("scene: Main Menu", game.Line("scene: "));
            // Each use of the menu item loads the next scene: Splash, Main Menu, then Game.
            game.Do("menu Load Scene", "wait 0");
            Assert.Equal("scene: Game", game.Line("scene: "));
        }

        [Fact]
        public void PhoneControlsShowOnlyOnPhones()
        {
            var game = Play.InGame();
            Assert.Equal("controls: none", game.Line("controls: "));
            // On desktop a touch command is refused with a non-empty reply, which Do would fail
            // on.
            Assert.NotEqual("", game.Run("touch up"));
            game = Play.InGame(RuntimePlatform.Android);
            Assert.Equal("controls: Dpad, ActionButtons, ThrowButton, GyroToggle", game.Line("controls: "));
        }

        [Fact]
        public void HudShowsAnIconPerLifeAndSnowballWithTheCurrentCounts()
        {
            var game = Play.InGame();
            // Lifes and snowballs are set before the wait 0 frame, so the HUD shows the tuned
            // counts.
            Play.Tune<Characters.Player.PlayerController>(("lifes", (byte)2), ("currSnowballs", (byte)2));
            game.Do("wait 0");
            Assert.Equal("hud: lifes [X.], snowballs [OO.]", game.Line("hud: "));
        }

        [Fact]
        public void EndPanelCountsDownToTheMenuAndPlayStartsAFreshGame()
        {
            var game = Play.InGame();
            // Two countdown seconds take the panel back to the main menu after 2 s.
            Play.Tune<EndGamePanelUI>(("countdownSeconds", (byte)2));
            game.Do("wait 0", "menu Win", "wait 0.2");
            string status = game.Run("status");
            Assert.Contains("text: You won!", status);
            Assert.Contains("text: Back to the main menu in 2", status);
            game.Do("wait 1");
            Assert.Equal("text: Back to the main menu in 1", game.Line("text: Back"));
            game.Do("wait 1");
            Assert.Equal("scene: Main Menu", game.Line("scene: "));

            // Playing again starts at 0 - 0 with no end text, so nothing carries over from the
            // ended game.
            game.Do("play", "wait 0.1");
            Assert.Equal("score: 0 - 0", game.Line("score: "));
            Assert.Equal("", game.Line("text: You"));
            game.Do("menu Loose", "wait 0.1");
            Assert.Equal("text: You lost!", game.Line("text: You"));
        }
    }
}
