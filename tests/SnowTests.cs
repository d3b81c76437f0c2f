/*
 * Checks the snow field: starting amounts, the menu reset, weather adding, melting or keeping
 * snow, and SnowManager's collect and change calls on single tiles. Field and tile amounts are
 * read from the status lines or straight from SnowManager.
 */
using Snow;
using UnityEngine;
using Weather;
using Weather.FX;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace Tests
{
    public class SnowTests
    {
        [Fact]
        public void EveryTileStartsWithItsAmountTimesTheMaskAndItsBias()
        {
            var game = Play.InGame();
            game.Do("wait 0");
            // Tiles start at 0.50 though InGame tunes setSnowAmount to 0.4; the menu item in the
            // next test is what brings them to 0.40.
            Assert.Equal("field snow: 0.50", game.Line("field snow: "));
            Assert.Contains("tile (1, 2) snow 0.50", game.Line("Player "));
        }

        [Fact]
        public void SetSnowAmountMenuItemSetsTheTilesAmount()
        {
            var game = Play.InGame();
            game.Do("wait 0", "menu Set Snow Amount");
            Assert.Equal("field snow: 0.40", game.Line("field snow: "));
        }

        [Fact]
        public void WeatherAddsMeltsOrKeepsTheSnowWithItsEffects()
        {
            var game = Play.InGame();
            // Weather changes every second and snow updates every 0.1 s by 0.1, which sets the
            // amounts asserted below.
            Play.Tune<WeatherManager>(("updateWeather", true), ("weatherChangeTimeRange", new Vector2Int(1, 1)));
            Play.Tune<SnowManager>(("updateSnowInitDelay", 0f), ("updateSnowInterval", 0.1f), ("snowAmountChange", 0.1f));
            Play.Tune<HeatFX>(("transitionTime", 0.3f));
            // Reseeding after InGame fixes the weather order asserted below: Snowing, Warm,
            // Neutral.
            Random.InitState(13);
            game.Do("wait 0.9");
            Assert.Equal("weather: Snowing, snow particles on, heat tint 0.0", game.Line("weather: "));
            // Snowing raised the field from 0.5, and it stays clamped at 1.
            Assert.Equal(1f, FieldSnow(game));
            game.Do("wait 0.6");
            Assert.Equal("weather: Warm, snow particles off, heat tint 50.0", game.Line("weather: "));
            float melting = FieldSnow(game);
            game.Do("wait 0.3");
            // Three 0.1 s updates of 0.1 melt about 0.3; the range allows for update timing.
            Assert.InRange(FieldSnow(game), melting - 0.35f, melting - 0.15f);
            game.Do("wait 0.7");
            Assert.Equal("weather: Neutral, snow particles off, heat tint 0.0", game.Line("weather: "));
            float snow = FieldSnow(game);
            game.Do("wait 0.3");
            Assert.Equal(snow, FieldSnow(game));
        }

        /// <summary>
        /// The slice skips the 12 characters of "field snow: ".
        /// </summary>
        private static float FieldSnow(Example.Game game) => float.Parse(game.Line("field snow: ")[12..], System.Globalization.CultureInfo.InvariantCulture);

        [Fact]
        public void CollectingTakesOnlyEnoughSnowAndChangesStayOnOneTileWithin0And1()
        {
            Play.InGame().Do("wait 0");
            var tile = new Vector2Int(1, 2);
            Assert.True(SnowManager.Inst.CollectSnow(tile));
            Assert.True(SnowManager.Inst.CollectSnow(tile));
            // From 0.5, two collections leave 0.1 and the third is refused.
            Assert.False(SnowManager.Inst.CollectSnow(tile));
            Assert.Equal(0.1f, Play.TileSnow(1, 2), 3);
            SnowManager.Inst.ChangeTileSnowAmount(tile, 2);
            Assert.Equal(1f, Play.TileSnow(1, 2));
            // Changes clamp to 0..1 and leave the neighbouring tile (2, 2) at 0.5.
            Assert.Equal(0.5f, Play.TileSnow(2, 2));
            SnowManager.Inst.ChangeTileSnowAmount(tile, -5);
            Assert.Equal(0f, Play.TileSnow(1, 2));
        }

        [Fact]
        public void TreesAndTilesGetTheirTileUVFromTheGrid()
        {
            Play.InGame();
            var properties = new MaterialPropertyBlock();
            Object.FindObjectOfType<World.Tree>().GetComponent<SpriteRenderer>().GetPropertyBlock(properties);
            // The tree's _TileUV holds (4/8, 5/6), matching the rule column / 8, row / 6 that Tile
            // 3,2 shows below.
            Assert.Equal(new Vector4(4 / 8f, 5 / 6f), properties.GetVector("_TileUV"));
            foreach (SnowTile tile in Object.FindObjectsOfType<SnowTile>())
                if (tile.gameObject.name == "Tile 3,2")
                    Example.Scenes.Get<SpriteRenderer>(tile, "tileRenderer").GetPropertyBlock(properties);
            Assert.Equal(new Vector4(3 / 8f, 2 / 6f), properties.GetVector("_TileUV"));
        }
    }
}
