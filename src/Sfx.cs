/*
 * Builds short sound effects sample by sample the first time each is asked for by name, caches
 * them as mono clips, and plays them through a ring of ten 2D audio sources. Play reads the volume
 * setting, then fetches or builds the clip through Clip. It creates the sources on first use and
 * hands the clip to the next source in turn. The generators share one seeded random source for
 * their noise, and any exception inside Play is logged instead of thrown.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BizarreJoJoStands
{
    /// <summary>
    /// Short sound effects, written out in code as sound waves and played through a small
    /// pool of 2D audio sources.
    /// </summary>
    public static class Sfx
    {
        /// <summary>
        /// Samples per second for every clip; lengths in seconds are multiplied by this, so the
        /// 0.09-second punch is 3969 samples.
        /// </summary>
        private const int Rate = 44100;

        private static readonly Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();
        private static AudioSource[] voices;
        private static int next;
        /// <summary>
        /// Fixed seed, so the noise follows the same sequence each run, though which clip gets
        /// which part of it depends on the order in which clips are first built.
        /// </summary>
        private static readonly System.Random rnd = new System.Random(7);

        public static void Play(string name, float volume = 1f, float pitch = 1f)
        {
            try
            {
                // Falls back to 0.6 when the config has not been bound; a setting of 0 or below
                // returns before any clip is built.
                float mix = StandConfig.Volume != null ? StandConfig.Volume.Value : 0.6f;
                if (mix <= 0f)
                {
                    return;
                }
                AudioClip clip = Clip(name);
                if (clip == null)
                {
                    return;
                }
                if (voices == null)
                {
                    MakeVoices();
                }
                AudioSource voice = voices[next];
                // Round robin over the ten sources: the eleventh call goes back to source 0.
                next = (next + 1) % voices.Length;
                voice.pitch = pitch;
                // The final level is clamped to 0..1, so volume 1.5 at mix 0.6 plays at 0.9.
                voice.PlayOneShot(clip, Mathf.Clamp01(volume * mix));
            }
            catch (System.Exception e)
            {
                Debug.Log("[JoJo] sound " + name + " failed: " + e.Message);
            }
        }

        private static void MakeVoices()
        {
            GameObject bag = new GameObject("JoJoSfx");
            // Keeps the sources' object alive across scene loads, since the static array holding
            // them outlives any one scene.
            Object.DontDestroyOnLoad(bag);
            voices = new AudioSource[10];
            for (int i = 0; i < voices.Length; i++)
            {
                voices[i] = bag.AddComponent<AudioSource>();
                voices[i].playOnAwake = false;
                voices[i].spatialBlend = 0f; // 2D so it's at the same volume wherever you stand
            }
        }

        private static AudioClip Clip(string name)
        {
            AudioClip clip;
            if (clips.TryGetValue(name, out clip))
            {
                return clip;
            }
            float[] wave;
            switch (name)
            {
                case "punch": wave = Punch(0.09f, 90f, 0.7f); break;
                case "heavy": wave = Punch(0.22f, 60f, 1.0f); break;
                case "whoosh": wave = Whoosh(0.28f); break;
                case "cast": wave = Sweep(0.18f, 420f, 980f, 0.35f); break;
                case "timestop": wave = TimeStopSound(); break;
                case "timeresume": wave = Sweep(0.7f, 90f, 900f, 0.6f); break;
                case "tick": wave = Tick(); break;
                case "boom": wave = Boom(); break;
                case "zip": wave = Zip(); break;
                case "chime": wave = Chime(); break;
                case "hum": wave = Hum(); break;
                case "awaken": wave = Awaken(); break;
                // Unknown names return null without being cached, so Play does nothing for them.
                default: return null;
            }
            // One channel at Rate, not streamed; the samples are then copied in from the start.
            clip = AudioClip.Create("jojo_" + name, wave.Length, 1, Rate, false);
            clip.SetData(wave, 0);
            clips[name] = clip;
            return clip;
        }

        // ---- parts ----

        private static float Noise()
        {
            return (float)(rnd.NextDouble() * 2 - 1);
        }

        /// <summary>A drum hit: a thump that falls in pitch plus a click of the initial contact.</summary>
        private static float[] Punch(float length, float thump, float amp)
        {
            int n = (int)(length * Rate);
            float[] data = new float[n];
            double phase = 0;
            for (int i = 0; i < n; i++)
            {
                float t = (float)i / Rate;
                float life = t / length;
                float tone = Mathf.Exp(-life * 6f);
                // Phase is accumulated rather than computed from t, so the falling pitch stays
                // continuous. The pitch falls from 1.6 to 0.8 times thump, so heavy glides from 96
                // Hz to 48 Hz.
                phase += 2 * System.Math.PI * thump * (1.6f - life * 0.8f) / Rate;
                // The click's noise decays almost four times faster than the tone (22 against 6).
                data[i] = amp * (0.75f * (float)System.Math.Sin(phase) * tone
                               + 0.45f * Noise() * Mathf.Exp(-life * 22f));
            }
            return data;
        }

        /// <summary>Air moving past: noise with its tone rising and falling.</summary>
        private static float[] Whoosh(float length)
        {
            int n = (int)(length * Rate);
            float[] data = new float[n];
            float low = 0f;
            for (int i = 0; i < n; i++)
            {
                float life = (float)i / n;
                float cut = Mathf.Lerp(0.02f, 0.25f, Mathf.Sin(life * Mathf.PI));
                // One-pole low-pass filter: low moves a fraction cut of the way toward each new
                // noise sample. The larger cut mid-way (0.25, against 0.02 at the ends) lets
                // brighter noise through in the middle.
                low += (Noise() - low) * cut;
                data[i] = low * Mathf.Sin(life * Mathf.PI) * 1.4f;
            }
            return data;
        }

        /// <summary>A tone gliding between two pitches.</summary>
        private static float[] Sweep(float length, float from, float to, float amp)
        {
            int n = (int)(length * Rate);
            float[] data = new float[n];
            double phase = 0;
            for (int i = 0; i < n; i++)
            {
                float life = (float)i / n;
                // Pitch follows life squared, gliding slowly and then faster; cast is at 560 Hz
                // half-way through (420 + 0.25 × 560).
                phase += 2 * System.Math.PI * Mathf.Lerp(from, to, life * life) / Rate;
                // Rises over the first 5% of the clip, then falls linearly to silence.
                float tone = Mathf.Min(1f, life * 20f) * (1f - life);
                data[i] = amp * tone * ((float)System.Math.Sin(phase) * 0.7f
                        + (float)System.Math.Sin(phase * 2.01) * 0.3f);
            }
            return data;
        }

        /// <summary>
        /// The time stop: a sweep that falls away under two wavering high tones.
        /// </summary>
        private static float[] TimeStopSound()
        {
            const float length = 1.4f;
            int n = (int)(length * Rate);
            float[] data = new float[n];
            double phase = 0, a = 0, b = 0;
            for (int i = 0; i < n; i++)
            {
                float life = (float)i / n;
                // The square root of life makes the fall steep at first: a quarter of the way in,
                // the pitch is already 477.5 Hz.
                phase += 2 * System.Math.PI * Mathf.Lerp(900f, 55f, Mathf.Sqrt(life)) / Rate;
                a += 2 * System.Math.PI * 523 / Rate;
                b += 2 * System.Math.PI * 784 / Rate;
                float tone = Mathf.Min(1f, life * 30f) * Mathf.Pow(1f - life, 1.5f);
                // The two fixed tones fade with the clip, and their level wavers between 0.2 and
                // 1.0 as sin(60 × life) swings.
                float beat = ((float)System.Math.Sin(a) + (float)System.Math.Sin(b))
                           * 0.18f * (1f - life) * (0.6f + 0.4f * Mathf.Sin(life * 60f));
                data[i] = tone * ((float)System.Math.Sin(phase) * 0.7f + beat + Noise() * 0.06f);
            }
            return data;
        }

        private static float[] Tick()
        {
            // 2205 samples is 0.05 seconds at Rate.
            const int n = 2205;
            float[] data = new float[n];
            double phase = 0;
            for (int i = 0; i < n; i++)
            {
                float life = (float)i / n;
                phase += 2 * System.Math.PI * 2400 / Rate; // high, dry click
                data[i] = ((float)System.Math.Sin(phase) * Mathf.Exp(-life * 18f) * 0.5f
                          + Noise() * Mathf.Exp(-life * 40f) * 0.3f);
            }
            return data;
        }

        /// <summary>An explosion: a rumbling low thud with a noise crackle at the start.</summary>
        private static float[] Boom()
        {
            const float length = 0.9f;
            int n = (int)(length * Rate);
            float[] data = new float[n];
            float low = 0f;
            double phase = 0;
            for (int i = 0; i < n; i++)
            {
                float life = (float)i / n;
                // The filter coefficient falls from 0.5 to 0.03, so the noise starts as a bright
                // crackle and ends as a dull rumble.
                low += (Noise() - low) * Mathf.Lerp(0.5f, 0.03f, life);
                phase += 2 * System.Math.PI * Mathf.Lerp(70f, 35f, life) / Rate;
                data[i] = (low * 1.2f + (float)System.Math.Sin(phase) * 0.6f) * Mathf.Exp(-life * 4.5f);
            }
            return data;
        }

        /// <summary>A fine scrape: short bursts of high noise.</summary>
        private static float[] Zip()
        {
            const float length = 0.32f;
            int n = (int)(length * Rate);
            float[] data = new float[n];
            for (int burst = 0; burst < 22; burst++)
            {
                // Bursts start every n/22 samples (about 641 of the 14112). Each burst lasts up to
                // 300 samples and is cut off at the end of the array.
                int at = (int)(burst / 22f * n);
                for (int i = 0; i < 300 && at + i < n; i++)
                {
                    data[at + i] += Noise() * Mathf.Exp(-i / 40f) * 0.6f;
                }
            }
            return data;
        }

        /// <summary>A three-note bell.</summary>
        private static float[] Chime()
        {
            const float length = 0.6f;
            int n = (int)(length * Rate);
            float[] data = new float[n];
            float[] notes = { 660f, 880f, 1320f };
            for (int note = 0; note < notes.Length; note++)
            {
                // Notes enter at 0, 0.08 and 0.16 seconds (samples 0, 3528 and 7056). Each note's
                // time is counted from its own entry, so every note starts at full level.
                int start = (int)(note * 0.08f * Rate);
                for (int i = start; i < n; i++)
                {
                    float life = (i - start) / (float)Rate;
                    data[i] += (float)System.Math.Sin(2 * System.Math.PI * notes[note] * life) * Mathf.Exp(-life * 5f) * 0.25f;
                }
            }
            return data;
        }

        /// <summary>A low wavering buzz.</summary>
        private static float[] Hum()
        {
            const float length = 0.55f;
            int n = (int)(length * Rate);
            float[] data = new float[n];
            for (int i = 0; i < n; i++)
            {
                float t = i / (float)Rate;
                float life = (float)i / n;
                float fade = Mathf.Min(1f, life * 10f) * (1f - life);
                data[i] = fade * 0.4f * (float)System.Math.Sin(2 * System.Math.PI * 220 * t)
                        * (0.7f + 0.3f * Mathf.Sin(t * 2 * Mathf.PI * 9));
            }
            return data;
        }

        /// <summary>A low rumble that swells and fades, with a tremolo.</summary>
        private static float[] Awaken()
        {
            const float length = 1.2f;
            int n = (int)(length * Rate);
            float[] data = new float[n];
            float low = 0f;
            for (int i = 0; i < n; i++)
            {
                float t = i / (float)Rate;
                float life = (float)i / n;
                low += (Noise() - low) * 0.02f;
                // Tremolo between 0.2 and 1.0 at 7 Hz, over a half-sine swell of heavily filtered
                // noise and a 48 Hz tone.
                float tremolo = 0.6f + 0.4f * Mathf.Sin(t * 2 * Mathf.PI * 7);
                float fade = Mathf.Sin(life * Mathf.PI);
                data[i] = fade * tremolo * (low * 2.2f + (float)System.Math.Sin(2 * System.Math.PI * 48 * t) * 0.35f);
            }
            return data;
        }
    }
}
