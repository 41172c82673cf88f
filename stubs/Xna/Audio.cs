// Stand-in for the XNA Framework 1.0 audio (XACT): there is no sound device, so the engine and wave
// bank only need their files, and a sound bank prints each cue it plays as "cue: NAME".
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Content;

namespace Microsoft.Xna.Framework.Audio
{
    public struct AudioCategory
    {
    }

    public class AudioEngine
    {
        public AudioEngine(string settingsFile) { ContentManager.TitleFile(settingsFile); }

        public void Update() { }
        public AudioCategory GetCategory(string name) { return new AudioCategory(); }
    }

    public class WaveBank
    {
        public WaveBank(AudioEngine audioEngine, string filename) { ContentManager.TitleFile(filename); }
    }

    public class SoundBank
    {
        readonly List<string> cues;

        /// <summary>The bank's file lists its cue names, one a line.</summary>
        public SoundBank(AudioEngine audioEngine, string filename)
        {
            cues = new List<string>(File.ReadAllLines(ContentManager.TitleFile(filename)));
        }

        public void PlayCue(string name)
        {
            if (!cues.Contains(name)) throw new InvalidOperationException("The sound bank has no cue " + name);
            Console.WriteLine("cue: " + name);
        }
    }
}
