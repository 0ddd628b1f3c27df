/*
 * Keeps an animal source topped up to maxCount. When the source asset is first added, it spawns
 * maxCount animals at once unless the planet is deserializing. After that, each Tick spawns one
 * animal once the booked time has passed, then books the next spawn after a randomized delay.
 * nextSpawnTime is the only state saved, and zero means nothing is booked.
 */
using Reus.IO;
using QuaviBex;
using System;

namespace Reus.Model.Animals.SpawnPolicies
{
    internal class CountSpawnPolicy : IAnimalSpawnPolicy
    {
        private readonly AnimalSourceAsset source;

        private readonly int maxCount;
        private readonly float spawnDuration;
        private readonly float spawnDurationVariation;
        private TimeSpan nextSpawnTime;

        public CountSpawnPolicy(AnimalSourceAsset source, Token token, int maxCount, float spawnDuration, float spawnDurationVariation)
        {
            this.source = source;
            this.maxCount = maxCount;
            this.spawnDuration = spawnDuration;
            this.spawnDurationVariation = spawnDurationVariation;
            nextSpawnTime = TimeSpan.FromTicks(token.GetValue("NextSpawnTime", 0L));
            source.Added += OnAssetAdded;
        }

        public Token Serialize()
        {
            var token = new TokenDictionary();
            token.Add("NextSpawnTime", nextSpawnTime.Ticks, 0L);
            return token;
        }

        private void OnAssetAdded(object sender, AssetAddedEventArgs e)
        {
            // Unsubscribing first makes the initial fill run only once.
            source.Added -= OnAssetAdded;
            if (!source.Planet.IsDeserializing)
            {
                for (var i = 0; i < maxCount; i++)
                {
                    source.SpawnAnimal();
                }
            }
        }

        public AnimalSourceAsset SourceAsset
        {
            get { return source; }
        }

        public void Tick(Planet planet)
        {
            // Zero counts as due, so when there is room and nothing is booked, an animal spawns on
            // this tick.
            if (nextSpawnTime <= planet.GameTime && source.Animals.Count < maxCount)
            {
                source.SpawnAnimal();
                nextSpawnTime = TimeSpan.Zero;
            }
            // When a spawn fills the source, zero is kept, so a slot freed later is refilled on
            // the very next tick.
            if (source.Animals.Count < maxCount && nextSpawnTime == TimeSpan.Zero)
            {
                nextSpawnTime = planet.GameTime + TimeSpan.FromSeconds(RandomHelper.Variation(spawnDuration, spawnDurationVariation));
            }
        }
    }
}
