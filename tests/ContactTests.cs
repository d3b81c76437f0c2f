/*
 * Plays matches through Play's commands and checks the status lines for contact rules: a hit
 * freezes a character and makes a carrier drop its flag, cover stops snowballs only for a
 * crouching character, carrying the enemy flag home scores, the NPC walks its waypoints and avoids
 * hits, and a tutorial hint shows once. Fields are tuned by name before the first Start, so the
 * asserted timings follow from the tuned values.
 */
using Characters.NPC;
using Characters.Player;
using UnityEngine;
using World;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    public class ContactTests
    {
        [Fact]
        public void HitFreezesTheCarrierWhoDropsTheFlagAndThaws()
        {
            var game = Play.InGame(npc: true);
            // Without snowballs the NPC cannot throw back, and its single waypoint at (-3.5, -0.5)
            // has it carrying team 0's flag after 2.3 s.
            Play.Tune<NPCController>(("maxSnowballs", (byte)0), ("frozenTime", 0.5f), ("waypoints", new[] { new Vector2(-3.5f, -0.5f) }));
            Play.Tune<PlayerController>(("currSnowballs", (byte)2));
            game.Do("wait 2.3");
            Assert.Contains("carrying the flag of team 0", game.Line("NPC "));
            // A 0.05 s press of a turns the player left toward the NPC before the throw, since the
            // crosshair follows the facing.
            game.Do("down a", "wait 0.05", "up a", "tap space", "wait 0.15");
            Assert.Contains("lifes 1/1, snowballs 0/0, frozen", game.Line("NPC "));
            // The flag drops where the NPC stands, at its waypoint.
            Assert.Equal("flag of team 0 at (-3.50, -0.50)", game.Line("flag of team 0"));
            Assert.Equal(1, Play.Count("FreezeVFX(Clone)"));
            game.Do("tap space", "wait 0.1");
            Assert.NotEqual("", game.Line("snowball "));
            // By now more than the tuned frozenTime of 0.5 s has passed since the hit, so the line
            // no longer ends with frozen.
            game.Do("wait 0.5");
            Assert.EndsWith("lifes 1/1, snowballs 0/0", game.Line("NPC "));
        }

        [Fact]
        public void CoverStopsSnowballsOnlyForACrouchingCharacterBehindIt()
        {
            var game = Play.InGame(npc: true);
            // A 100 s throwPause leaves the NPC one throw while the player crouches.
            Play.Tune<NPCController>(("maxSnowballs", (byte)1), ("throwPause", 100f));
            game.Do("down c", "wait 1.2");
            Assert.Contains("snowballs 0/3, crouching", game.Line("Player "));
            // That snowball's snow landed on tile (3, 2), leaving 0.7, instead of freezing the
            // player.
            Assert.Equal(0.7f, Play.TileSnow(3, 2), 3);
            Play.Tune<NPCController>(("throwPause", 0f));
            game.Do("up c", "wait 2");
            Assert.Contains("snowballs 0/3, frozen", game.Line("Player "));
            // A frozen player cannot crouch.
            game.Do("down c", "wait 0");
            Assert.DoesNotContain("crouching", game.Line("Player "));
        }

        [Fact]
        public void BringingTheEnemyFlagHomeScoresAndWins()
        {
            var game = Play.InGame();
            // Speed 300 lets each 1.3 s walk reach its goal, and a winScore of 1 ends the match on
            // the first capture.
            Play.Tune<PlayerController>(("speed", 300f));
            Play.Tune<GameManager>(("winScore", 1u));
            game.Do("down a", "wait 0.2", "up a");
            Assert.DoesNotContain("carrying", game.Line("Player "));
            game.Do("down d", "wait 1.3", "up d");
            Assert.Contains("carrying the flag of team 1", game.Line("Player "));
            Assert.Contains(", carried", game.Line("flag of team 1"));
            game.Do("down a", "wait 1.3", "up a");
            string status = game.Run("status");
            Assert.Contains("score: 1 - 0", status);
            // The newline checks that the flag line ends at its home position, with no carried
            // mark.
            Assert.Contains("flag of team 1 at (3.50, -0.50)\n", status);
            Assert.Contains("text: You won!", status);
        }

        [Fact]
        public void NpcWalksItsWaypointsWithTheFlagAndScoresSoThePlayerLoses()
        {
            var game = Play.InGame(npc: true);
            Play.Tune<NPCController>(("maxSnowballs", (byte)0), ("speed", 300f), ("waypoints", new[] { new Vector2(-3.5f, -0.5f), new Vector2(3.5f, -0.5f) }));
            Play.Tune<GameManager>(("winScore", 1u));
            game.Do("wait 1.5");
            Assert.Contains("carrying the flag of team 0", game.Line("NPC "));
            Assert.Equal("score: 0 - 0", game.Line("score: "));
            game.Do("wait 0.9");
            Assert.Equal("score: 0 - 1", game.Line("score: "));
            Assert.Equal("text: You lost!", game.Line("text: You"));
        }

        [Fact]
        public void NpcCrouchesBehindCoverAndSidestepsInTheOpen()
        {
            var game = Play.InGame(npc: true);
            Play.Tune<NPCController>(("maxSnowballs", (byte)0), ("waypoints", new[] { new Vector2(-0.5f, -0.5f) }));
            Play.Tune<PlayerController>(("currSnowballs", (byte)1));
            game.Do("down a", "wait 0.3", "up a", "wait 0.9", "down d", "wait 0.05", "up d", "tap space", "wait 0.1");
            Assert.Contains("crouching", game.Line("NPC "));
            game.Do("wait 0.4");
            // The snowball is gone and the crouching NPC stays unfrozen.
            Assert.Equal("", game.Line("snowball "));
            Assert.DoesNotContain("frozen", game.Line("NPC "));

            game = Play.InGame(npc: true);
            Play.Tune<NPCController>(("maxSnowballs", (byte)0), ("waypoints", new[] { new Vector2(-2.5f, 2.5f) }));
            Play.Tune<PlayerController>(("currSnowballs", (byte)1));
            game.Do("wait 2.3", "tap space", "wait 0.6");
            Assert.DoesNotContain("frozen", game.Line("NPC "));
            // Unfrozen after the throw, the NPC is also no longer at its waypoint's x of -2.5.
            Assert.NotEqual(-2.5f, Play.At(game.Line("NPC ")).x);
        }

        [Fact]
        public void TutorialTriggerShowsItsHintOnceForItsDuration()
        {
            var game = Play.InGame();
            Play.Tune<TutorialTrigger>(("duration", 1f));
            game.Do("down w", "wait 0.8");
            Assert.StartsWith("text: Press E to collect snow", game.Line("text: "));
            game.Do("wait 1");
            // After the duration the text is cleared and no trigger remains to show it again.
            Assert.Equal("", game.Line("text: "));
            Assert.Null(Object.FindObjectOfType<TutorialTrigger>());

            game = Play.InGame(RuntimePlatform.Android);
            game.Do("down w", "wait 0.8");
            Assert.StartsWith("text: Tap the snow button", game.Line("text: "));
        }
    }
}
