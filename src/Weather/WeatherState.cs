/*
 * Lists the three weather conditions, each stored in one byte.
 */
namespace Weather
{
    [System.Serializable]
    public enum WeatherState : byte
    {
        Neutral,
        Snowing,
        Warm
    }

}
