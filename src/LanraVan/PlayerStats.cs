/*
 * Holds a player's health, mana and fatigue, each with its maximum and regeneration rate, plus a
 * DECKSRPGCore, and writes them to or reads them from a text stream.
 */
using System;
using Craft_World.WorldEngine;
using System.IO;
using System.Windows;

namespace LanraVan
{
    public class PlayerStats
    {
        public float MaxHealth;
        public float Health;
        public float HealthRegenerationPS; // Points per Second

        public float MaxMana;
        public float Mana;
        public float ManaRegenerationPS; // Points per Second

        public float MaxFatigue;
        public float Fatigue;
        public float FatigueRegeneration;

        public DECKSRPGCore DECKS;

        public PlayerStats()
        {
            DECKS = new DECKSRPGCore();

            MaxHealth = 100;
            Health = MaxHealth;
            HealthRegenerationPS = 1.0f;

            MaxMana = 100;
            Mana = MaxMana;
            ManaRegenerationPS = 1.0f;

            MaxFatigue = 100;
            Fatigue = MaxFatigue;
            FatigueRegeneration = 1.0f;
        }

        /// <summary>
        /// Writes the three max/current pairs in this order, then DECKS. Load must read them in
        /// exactly this order. Regeneration rates are not written, so a loaded object keeps its
        /// existing rates.
        /// </summary>
        public void Save(StreamWriter in_sw)
        {
            MaxHealth.WriteLine(in_sw);
            Health.WriteLine(in_sw);

            MaxMana.WriteLine(in_sw);
            Mana.WriteLine(in_sw);

            MaxFatigue.WriteLine(in_sw);
            Fatigue.WriteLine(in_sw);

            DECKS.Save(in_sw);
        }

        public void Load(StreamReader in_Sr)
        {
            MaxHealth = float.MinValue.Read(in_Sr);
            Health = float.MinValue.Read(in_Sr);

            MaxMana = float.MinValue.Read(in_Sr);
            Mana = float.MinValue.Read(in_Sr);

            MaxFatigue = float.MinValue.Read(in_Sr);
            Fatigue = float.MinValue.Read(in_Sr);

            DECKS.Load(in_Sr);
        }


        /// <summary>
        /// Health as a fraction of MaxHealth, e.g. 25 of 100 gives 0.25. This is float division, so
        /// a MaxHealth of 0 yields infinity or NaN rather than an exception.
        /// </summary>
        public float HealthPercentage
        {
            get
            {
                return this.Health / this.MaxHealth;
            }
        }
    }
}
