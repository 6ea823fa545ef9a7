/*
 * Loads each named .wav from Content/Audio under the application base directory once, keeps it in
 * a cache by name, and plays it either as a one-shot effect or as the single looping song
 * instance. SwapSong stops the current song before it starts another and records the new name,
 * which Song reports. PlaySFX records the name of the last effect, which LastSFX reports.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Audio;

namespace Restibo
{
    /// <summary>
    /// Plays the looping songs and the sound effects, read from Content/Audio/NAME.wav. Only one
    /// song plays at a time; "buffer" keeps the song that is playing.
    /// </summary>
    public class Audio
    {
        Dictionary<string, SoundEffect> sounds = new Dictionary<string, SoundEffect>();
        SoundEffectInstance song;
        string songName;
        string lastSFX;

        SoundEffect Load(string name)
        {
            SoundEffect sound;
            // A name already loaded is returned from the cache, so each file is read from disk at
            // most once.
            if (!sounds.TryGetValue(name, out sound))
            {
                sound = SoundEffect.FromFile(Path.Combine(AppContext.BaseDirectory, "Content", "Audio", name + ".wav"));
                // The sound is stored only after FromFile returns, so later calls with this name
                // reuse it.
                sounds[name] = sound;
            }
            return sound;
        }

        public string Song
        {
            get { return songName; }
        }

        public string LastSFX
        {
            get { return lastSFX; }
        }

        public void StopSong()
        {
            if (song != null)
                song.Stop();
            song = null;
            songName = null;
        }

        public void SwapSong(string name)
        {
            // Asking for the song that is already playing returns early, so it keeps playing
            // instead of restarting.
            if (name == "buffer" || name == songName)
                return;
            StopSong();
            song = Load(name).CreateInstance();
            song.IsLooped = true;
            song.Play();
            songName = name;
        }

        public void PlaySFX(string name)
        {
            Load(name).Play();
            lastSFX = name;
        }
    }
}
