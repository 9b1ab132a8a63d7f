/*
 * Adds the game's in-memory progress to the settings. Stars are kept per level object in a
 * dictionary, and totals are summed from it on each call. playerTotalStars sums over all levels,
 * and GetPlayerStarsForWorld sums over the levels of worlds with a given number, reading the
 * config through TravelChefGameManager.instance.
 */
using System.Collections.Generic;
using com.lantavik.gamemgmt;

namespace com.lantavik.travelchef
{
    /// <summary>
    /// The game's player state, kept in memory: supply boxes, bubbles, current world and stars per level.
    /// </summary>
    public class TCPlayerPrefs : GamePlayerPrefs
    {
        public int PlayerTotalSupplyBoxes { get; set; }
        public SupplyBoxesCollected playerSupplyBoxesCollected = new SupplyBoxesCollected();
        public int playerNewAchievements;
        public int playerNewAnimals;
        public int currentWorldIdx;

        private Dictionary<WorldLevelScriptableObject, int> levelStars = new Dictionary<WorldLevelScriptableObject, int>();

        public int playerTotalStars
        {
            get
            {
                int total = 0;
                foreach (int stars in levelStars.Values)
                {
                    total += stars;
                }
                return total;
            }
        }

        public int GetLevelStars(WorldLevelScriptableObject level)
        {
            int stars;
            // A level that was never set counts as 0; a null level throws from the dictionary.
            return levelStars.TryGetValue(level, out stars) ? stars : 0;
        }

        public void SetLevelStars(WorldLevelScriptableObject level, int stars)
        {
            // The value replaces any earlier one: setting 2 and then 3 leaves 3.
            levelStars[level] = stars;
        }

        public int GetPlayerStarsForWorld(int worldNumber)
        {
            int total = 0;
            foreach (WorldScriptableObject world in TravelChefGameManager.instance.config.worlds)
            {
                // Worlds are matched by number, not index. For example, World2 with levels at 3, 1
                // and 0 stars gives 4.
                if (world.number == worldNumber)
                {
                    foreach (WorldLevelScriptableObject level in world.worldLevels)
                    {
                        total += GetLevelStars(level);
                    }
                }
            }
            return total;
        }

        /// <summary>
        /// Gives 3 stars to the first level without stars of the current world; false when there is none.
        /// </summary>
        public bool Cheat1LevelForCurrentWorld()
        {
            WorldScriptableObject[] worlds = TravelChefGameManager.instance.config.worlds;
            // currentWorldIdx is an index into config.worlds, unlike the world number above; an
            // index out of range returns false.
            if (currentWorldIdx < 0 || currentWorldIdx >= worlds.Length)
            {
                return false;
            }
            foreach (WorldLevelScriptableObject level in worlds[currentWorldIdx].worldLevels)
            {
                // Levels that already have stars are skipped, so calls fill the world in order.
                // With 3 levels, three calls succeed and the fourth returns false.
                if (GetLevelStars(level) == 0)
                {
                    SetLevelStars(level, 3);
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Supply boxes collected from watched videos.
    /// </summary>
    public class SupplyBoxesCollected
    {
        public int count;

        /// <summary>
        /// Only this counter is zeroed; PlayerTotalSupplyBoxes is kept apart.
        /// </summary>
        public void Reset()
        {
            count = 0;
        }
    }
}
