namespace Scripts.Client.GamePlay.Hero
{
    /// <summary>
    /// Turns a hero's experience into the level it has earned: level L needs
    /// 50 * (L - 1) * L experience, up to HeroConstants.MaxHeroLevel.
    /// </summary>
    public class UserHeroExperienceManager
    {
        private static UserHeroExperienceManager _instance;

        public static UserHeroExperienceManager Instance
        {
            get { return _instance ?? (_instance = new UserHeroExperienceManager()); }
        }

        public int GetLevel(int experience)
        {
            var level = 1;
            while (level < HeroConstants.MaxHeroLevel && experience >= GetRequiredExperience(level + 1))
            {
                level++;
            }

            return level;
        }

        private static int GetRequiredExperience(int level)
        {
            return 50 * (level - 1) * level;
        }
    }
}
