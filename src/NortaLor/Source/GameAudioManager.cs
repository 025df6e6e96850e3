using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using NORTALOR.CONTROLLERS;

namespace NortaLor.Source
{
    /// <summary>
    /// Plays the game's sound effects and music from the content folder.
    /// Reached as PeldezaGame.GameAudioManager.
    /// </summary>
    public class GameAudioManager
    {
        public const string MusicDirectory = "Music/";
        public const string MusicExtension = ".ogg";
        public const string SoundExtension = ".wav";

        // Scales every sound effect (the Options screen's Audio Volume).
        public float SoundVolume = 1.0f;

        public Song CurrentSong;

        private readonly string ContentRoot;
        private readonly Dictionary<string, SoundEffect> Sounds = new Dictionary<string, SoundEffect>();

        public GameAudioManager(string in_ContentRoot)
        {
            // The path is relative to the executable's folder, not the working directory.
            ContentRoot = Path.Combine(AppContext.BaseDirectory, in_ContentRoot);
        }

        public void LoadSound(string in_Name, string in_Directory)
        {
            // A name already loaded keeps its first sound, even if a different directory is given
            // later.
            if (Sounds.ContainsKey(in_Name))
                return;

            Sounds.Add(in_Name, SoundEffect.FromFile(Path.Combine(ContentRoot, in_Directory + in_Name + SoundExtension)));
        }

        /// <summary>
        /// Plays a loaded sound; one not loaded yet is not heard.
        /// </summary>
        public void PlaySound(SoundEffects in_Sound, float in_Volume = 1.0f, float in_Pitch = 0.0f, float in_Pan = 0.0f)
        {
            SoundEffect sound;
            // The key is the enum member's name, so each sound file must be named exactly after
            // its SoundEffects member.
            if (!Sounds.TryGetValue(in_Sound.ToString(), out sound))
                return;

            // SoundEffect.Play throws when volume is outside 0..1 or pitch or pan are outside
            // -1..1, so each is clamped. For example, 0.8 × SoundVolume 1.5 is played at 1.
            sound.Play(MathHelper.Clamp(in_Volume * SoundVolume, 0f, 1f), MathHelper.Clamp(in_Pitch, -1f, 1f), MathHelper.Clamp(in_Pan, -1f, 1f));
        }

        public void PlaySong(string in_Name)
        {
            string path = Path.Combine(ContentRoot, MusicDirectory + in_Name + MusicExtension);

            // The last song holds one of OpenAL's few voices (sound effects share them) until disposed.
            StopSong();
            CurrentSong = Song.FromUri(in_Name, new Uri(path));
            MediaPlayer.Play(CurrentSong);
        }

        public void StopSong()
        {
            // The player is stopped before the song is disposed.
            if (MediaPlayer.State != MediaState.Stopped)
                MediaPlayer.Stop();

            if (CurrentSong != null)
                CurrentSong.Dispose();
            CurrentSong = null;
        }

        public TimeSpan SongTimeLeft()
        {
            if (CurrentSong == null)
                return TimeSpan.Zero;

            return CurrentSong.Duration - MediaPlayer.PlayPosition;
        }
    }
}
