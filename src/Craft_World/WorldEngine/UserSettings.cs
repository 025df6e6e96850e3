/*
 * Holds the player's settings and moves them in and out of a stream, one value per line.
 * SetDefaults fills every field. InternalSave writes a version number, then thirteen values in a
 * fixed order. InternalLoad reads them back in exactly that order, so the two lists must change
 * together. Each read gets the field's current value as its fallback, so calling SetDefaults
 * before InternalLoad is what leaves settings missing from a shorter file at their defaults.
 */
using System;
using System.IO;

namespace Craft_World.WorldEngine
{
    /// <summary>
    /// The player's settings, kept in "User_Settings.config" (Settings.Save/Load).
    /// </summary>
    public class UserSettings
    {
        private const int SaveFileVersion = 1;

        // How long a trial game may be played in one world.
        public static TimeSpan TrialTime = TimeSpan.FromMinutes(5);

        public float MusicVolume;
        public float FXVolume;
        public bool MusicEnabled;
        public float LookXSensitivity;
        public float LookYSensitivity;
        public bool InvertY;
        public bool EnableVibration;
        public PhoneQualitySettings PhoneQuality;
        /// <summary>
        /// InternalSave does not write this, so it is not carried between runs and a load leaves it
        /// as it was.
        /// </summary>
        public bool SetDeviceSettingsOnNextFrame;
        public int RegionViewDistance;
        public SettingWorldHeight WorldHeight;
        public int LastSelectedWorld;
        public bool ScrollWheelBackwards;
        public bool PrimaryActionSwapped;

        public void SetDefaults()
        {
            MusicVolume = 1.0f;
            FXVolume = 1.0f;
            MusicEnabled = true;
            LookXSensitivity = 0.5f;
            LookYSensitivity = 0.5f;
            InvertY = false;
            EnableVibration = true;
            PhoneQuality = PhoneQualitySettings.High;
            SetDeviceSettingsOnNextFrame = false;
            RegionViewDistance = 4;
            WorldHeight = SettingWorldHeight.OneTwentyEight;
            // -1 means no world has been chosen yet; WorldSelectScreen stores slots as 1 to 5.
            LastSelectedWorld = -1;
            ScrollWheelBackwards = false;
            // A desktop has a mouse: right button places (primary), left button digs (secondary).
            PrimaryActionSwapped = true;
        }

        public void InternalSave(StreamWriter sw)
        {
            MyExtensions.WriteLine(SaveFileVersion, sw);
            MyExtensions.WriteLine(MusicVolume, sw);
            MyExtensions.WriteLine(FXVolume, sw);
            MyExtensions.WriteLine(MusicEnabled, sw);
            MyExtensions.WriteLine(LookXSensitivity, sw);
            MyExtensions.WriteLine(LookYSensitivity, sw);
            MyExtensions.WriteLine(InvertY, sw);
            MyExtensions.WriteLine(EnableVibration, sw);
            // Enums are written as their int values, so renumbering PhoneQualitySettings or
            // SettingWorldHeight would make old files load as different members.
            MyExtensions.WriteLine((int)PhoneQuality, sw);
            MyExtensions.WriteLine(RegionViewDistance, sw);
            MyExtensions.WriteLine((int)WorldHeight, sw);
            MyExtensions.WriteLine(LastSelectedWorld, sw);
            MyExtensions.WriteLine(ScrollWheelBackwards, sw);
            MyExtensions.WriteLine(PrimaryActionSwapped, sw);
        }

        /// <summary>
        /// Reads what InternalSave wrote; a value missing from an older file keeps its default.
        /// </summary>
        public void InternalLoad(StreamReader sr)
        {
            // The version line must be read first so that the next read lands on MusicVolume.
            int version = MyExtensions.Read(SaveFileVersion, sr);

            MusicVolume = MyExtensions.Read(MusicVolume, sr);
            FXVolume = MyExtensions.Read(FXVolume, sr);
            MusicEnabled = MyExtensions.Read(MusicEnabled, sr);
            LookXSensitivity = MyExtensions.Read(LookXSensitivity, sr);
            LookYSensitivity = MyExtensions.Read(LookYSensitivity, sr);
            InvertY = MyExtensions.Read(InvertY, sr);
            EnableVibration = MyExtensions.Read(EnableVibration, sr);
            PhoneQuality = (PhoneQualitySettings)MyExtensions.Read((int)PhoneQuality, sr);
            RegionViewDistance = MyExtensions.Read(RegionViewDistance, sr);
            WorldHeight = (SettingWorldHeight)MyExtensions.Read((int)WorldHeight, sr);
            LastSelectedWorld = MyExtensions.Read(LastSelectedWorld, sr);
            ScrollWheelBackwards = MyExtensions.Read(ScrollWheelBackwards, sr);
            // New values belong at the end of both lists, so an older file runs out before
            // reaching them and they keep their defaults.
            PrimaryActionSwapped = MyExtensions.Read(PrimaryActionSwapped, sr);
        }
    }
}
