using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace Scripts.Client.GamePlay.Hero
{
    /// <summary>
    /// What every hero or monster of one occupation shares. ClientDisplayName is a localisation
    /// key.
    /// </summary>
    public class HeroOccupation
    {
        public string OccupationName;
        public string ClientDisplayName;
        public string PortriatSpritePath;
        public string BackgroundInfo;
        public string DropArea;
        public List<string> AbilitySlots = new List<string>();
    }

    /// <summary>
    /// Hero and monster occupations read from Resources/Heroes.json, keyed by occupation name.
    /// </summary>
    public class HeroFactory
    {
        private static HeroFactory _instance;

        public static HeroFactory Instance
        {
            get { return _instance ?? (_instance = new HeroFactory()); }
        }

        public readonly Dictionary<string, HeroOccupation> OccupationMap = new Dictionary<string, HeroOccupation>();

        public HeroFactory()
        {
            var path = Path.Combine(AppContext.BaseDirectory, "Resources", "Heroes.json");
            foreach (var occupation in JObject.Parse(File.ReadAllText(path))["Occupations"].ToObject<List<HeroOccupation>>())
            {
                OccupationMap.Add(occupation.OccupationName, occupation);
            }
        }

        public HeroOccupation GetHeroOccupation(string occupationName)
        {
            return OccupationMap[occupationName];
        }
    }
}
