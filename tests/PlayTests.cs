/*
 * Drives the player through key, touch and gyro commands and reads position, counters and effects
 * back from status lines and scene objects. Positions are parsed with Play.At, and the player
 * starts at (-2.5, -0.5), as the crouch test shows, so movement ranges are measured from there.
 * Tuned fields such as maxSnowballs or collectSnowTime set the limits and timings each assertion
 * counts on.
 */
using Characters.Player;
using Snow;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    public class PlayTests
    {
        [Fact]
        public void HoldingAKeyMovesThePlayerAndTheCrosshairFollowsTheFacing()
        {
            var game = Play.InGame();
            // A high crosshairSpeed lets the crosshair settle within the waits.
            Play.Tune<PlayerController>(("crosshairSpeed", 100f));
            game.Do("down d", "wait 0.5", "up d", "wait 0.1");
            Vector2 moved = Play.At(game.Line("Player "));
            // From x = -2.5, the range allows 1.3 to 1.7 units of movement during the 0.5 s hold.
            Assert.InRange(moved.x, -1.2f, -0.8f);
            Assert.Equal(-0.5f, moved.y);
            // Facing right, the crosshair sits 4 units right of the player; the text after
            // "crosshair" holds its position.
            Assert.Equal(moved + new Vector2(4, 0), Play.At(game.Line("Player ").Split("crosshair")[1]));
            game.Do("wait 0.3");
            // With the key up the player does not drift.
            Assert.Equal(moved, Play.At(game.Line("Player ")));
        }

        [Fact]
        public void DpadTouchMovesSlideTurnsAndLiftStops()
        {
            var game = Play.InGame(RuntimePlatform.Android);
            game.Do("touch right", "wait 0.5", "slide up", "wait 0.5", "lift", "wait 0.1");
            Vector2 moved = Play.At(game.Line("Player "));
            Assert.InRange(moved.x, -1.2f, -0.8f);
            // The slide turns movement upward from y = -0.5, so y gains about as much as x did.
            Assert.InRange(moved.y, 0.8f, 1.2f);
            game.Do("wait 0.3");
            Assert.Equal(moved, Play.At(game.Line("Player ")));
        }

        [Fact]
        public void CrouchingStopsThePlayerUntilReleased()
        {
            var game = Play.InGame();
            game.Do("down c", "down d", "wait 0.3");
            Assert.Contains("at (-2.50, -0.50), tile (1, 2) snow 0.50, lifes 1/1, snowballs 0/3, crouching", game.Line("Player "));
            game.Do("up c", "wait 0.3");
            // Releasing c while d is still held lets the player walk right.
            Assert.True(Play.At(game.Line("Player ")).x > -2.2f);
        }

        [Fact]
        public void CollectingStopsThePlayerAndTurnsEnoughSnowIntoASnowball()
        {
            var game = Play.InGame();
            Play.Tune<PlayerController>(("collectSnowTime", 0.5f), ("maxSnowballs", (byte)2));
            game.Do("wait 0", "tap e", "down d", "wait 0.2", "up d");
            // Collecting takes 0.2 snow at once, 0.5 to 0.3, and keeps the player at its start
            // despite d being held.
            Assert.Contains("(-2.50, -0.50), tile (1, 2) snow 0.30, lifes 1/1, snowballs 0/2, collecting", game.Line("Player "));
            game.Do("wait 0.4");
            // The snowball arrives once the tuned 0.5 s collect time has passed.
            Assert.Contains("snow 0.30, lifes 1/1, snowballs 1/2", game.Line("Player "));
            Assert.Equal("hud: lifes [X], snowballs [O.]", game.Line("hud: "));
            game.Do("tap e", "wait 0.6", "tap e", "wait 0.6");
            Assert.Contains("snow 0.10, lifes 1/1, snowballs 2/2", game.Line("Player "));
            Play.Tune<PlayerController>(("maxSnowballs", (byte)3));
            game.Do("tap e");
            // At 0.1 the tile lacks snow for another collection, even with room for a third
            // snowball.
            Assert.DoesNotContain("collecting", game.Line("Player "));
            Play.Tune<PlayerController>(("maxSnowballs", (byte)2));
            game.Do("menu Set Snow Amount", "tap e");
            // Splitting at ", crosshair" keeps the crosshair text out of the EndsWith check; with
            // both slots full, the reset 0.40 stays untouched.
            Assert.EndsWith("snow 0.40, lifes 1/1, snowballs 2/2", game.Line("Player ").Split(", crosshair")[0]);
        }

        [Fact]
        public void ReleasingAimThrowsASnowballThatLandsItsSnowOnATile()
        {
            var game = Play.InGame();
            Play.Tune<PlayerController>(("currSnowballs", (byte)2), ("maxThrowRange", 2f), ("maxThrowChargeDuration", 0.3f));
            game.Do("down space", "wait 0.1");
            Assert.Contains("aiming", game.Line("Player "));
            game.Do("up space", "wait 0.1");
            Assert.True(Play.At(game.Line("snowball ")).y > -0.5f);
            game.Do("wait 0.4");
            Assert.Equal("", game.Line("snowball "));
            // The snowball's snow lands on tile (1, 4), two rows above the player's tile (1, 2).
            Assert.Equal(0.7f, Play.TileSnow(1, 4), 3);
            Assert.Equal(1, Play.Count("HitVFX(Clone)"));
            Assert.Contains("lifes 1/1, snowballs 1/3, crosshair", game.Line("Player "));

            game.Do("down space", "wait 0.5");
            // After a 0.5 s hold the counter already reads 0/3 before release.
            Assert.Contains("snowballs 0/3, crosshair", game.Line("Player "));
            game.Do("up space", "wait 0.5", "tap space", "wait 0.1");
            Assert.Equal(2, Play.Count("HitVFX(Clone)"));
            // The tap with no snowballs left launches nothing, so only two hits exist.
            Assert.Equal("", game.Line("snowball "));
        }

        [Fact]
        public void WithTheGyroOnAShakeThrowsFasterAndTheThrowButtonHides()
        {
            var game = Play.InGame(RuntimePlatform.Android);
            Play.Tune<PlayerController>(("currSnowballs", (byte)2));
            game.Do("wait 0", "gyro on");
            Assert.Equal("controls: Dpad, ActionButtons, GyroToggle", game.Line("controls: "));
            game.Do("shake 3");
            Assert.Equal(7 * 1.5f, Object.FindObjectOfType<Snowball>().Parameters.speed);
            game.Do("gyro off", "wait 0.5", "shake 3");
            Assert.Equal("controls: Dpad, ActionButtons, ThrowButton, GyroToggle", game.Line("controls: "));
            // With the gyro off the shake throws nothing, so one of the two snowballs remains.
            Assert.Contains("snowballs 1/3", game.Line("Player "));
        }
    }
}
