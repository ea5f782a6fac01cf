/*
 * Stand-in for the engine: audio. Nothing is heard; positions follow Time.time.
 * Microphone: devices from the setting "microphones" (comma-separated, default one "Microphone",
 * empty for none). Start returns a mono clip that fills as Time.time passes, from the WAV file
 * named by the setting "mic" (16-bit PCM, mono or stereo mixed to mono, nearest sample at the
 * requested rate, the file looped), or with silence without one.
 * AudioSource: timeSamples = the position at Play plus the time since then times the clip's
 * frequency, wrapping when it loops, stopping at the end otherwise. PlayOneShot prints
 * "sound: NAME".
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine {
	public sealed class AudioClip : Object {
		internal float[] data;
		/// <summary>Set by Microphone: brings the recording up to Time.time before a read.</summary>
		internal Action beforeRead;

		public int samples { get; private set; }
		public int channels { get; private set; }
		public int frequency { get; private set; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream) {
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.samples = lengthSamples;
			clip.channels = channels;
			clip.frequency = frequency;
			clip.data = new float[lengthSamples * channels];
			return clip;
		}

		/// <summary>Writes data from sample offsetSamples on, wrapping around the clip's end.</summary>
		public void SetData(float[] data, int offsetSamples) {
			for (int i = 0; i < data.Length; i++) {
				this.data[(offsetSamples * channels + i) % this.data.Length] = data[i];
			}
		}

		/// <summary>Reads data from sample offsetSamples on, wrapping around the clip's end.</summary>
		public void GetData(float[] data, int offsetSamples) {
			if (beforeRead != null) {
				beforeRead();
			}
			for (int i = 0; i < data.Length; i++) {
				data[i] = this.data[(offsetSamples * channels + i) % this.data.Length];
			}
		}
	}

	public static class Microphone {
		internal class Recording {
			public AudioClip clip;
			public bool loop;
			public float startTime;
			public long written;
			public float[] wav;
			public int wavRate;
		}

		internal static Dictionary<string, Recording> recordings = new Dictionary<string, Recording>();

		public static string[] devices {
			get {
				string names = Engine.Setting("microphones", "Microphone");
				return names == "" ? new string[0] : names.Split(',');
			}
		}

		public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency) {
			Recording r = new Recording();
			r.clip = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false, false);
			r.loop = loop;
			r.startTime = Time.time;
			string path = Engine.Setting("mic", "");
			if (path != "") {
				r.wav = ReadWav(path, out r.wavRate);
			}
			r.clip.beforeRead = () => Fill(r);
			recordings[deviceName] = r;
			return r.clip;
		}

		public static void End(string deviceName) {
			recordings.Remove(deviceName);
		}

		public static bool IsRecording(string deviceName) {
			Recording r;
			if (!recordings.TryGetValue(deviceName, out r)) {
				return false;
			}
			Fill(r);
			return r.loop || r.written < r.clip.samples;
		}

		/// <summary>The next sample the recording writes: samples written modulo the clip's length.</summary>
		public static int GetPosition(string deviceName) {
			Recording r;
			if (!recordings.TryGetValue(deviceName, out r)) {
				return 0;
			}
			Fill(r);
			return (int)(r.written % r.clip.samples);
		}

		/// <summary>Writes the samples due by Time.time; more than one clip length skips the older ones.</summary>
		private static void Fill(Recording r) {
			int length = r.clip.samples;
			long due = (long)((Time.time - r.startTime) * (double)r.clip.frequency);
			if (!r.loop && due > length) {
				due = length;
			}
			if (due - r.written > length) {
				r.written = due - length;
			}
			for (; r.written < due; r.written++) {
				r.clip.data[r.written % length] = r.wav == null ? 0 : r.wav[r.written * r.wavRate / r.clip.frequency % r.wav.Length];
			}
		}

		/// <summary>The file's samples as mono floats in -1..1, and its rate.</summary>
		private static float[] ReadWav(string path, out int rate) {
			byte[] b = File.ReadAllBytes(path);
			int format = 0, channels = 1, bits = 0;
			rate = 0;
			int i = 12;
			while (i + 8 <= b.Length) {
				string id = Encoding.ASCII.GetString(b, i, 4);
				long size = BitConverter.ToUInt32(b, i + 4);
				if (id == "fmt ") {
					format = BitConverter.ToInt16(b, i + 8);
					channels = BitConverter.ToInt16(b, i + 10);
					rate = BitConverter.ToInt32(b, i + 12);
					bits = BitConverter.ToInt16(b, i + 22);
				} else if (id == "data") {
					if (format != 1 || bits != 16) {
						throw new NotSupportedException(path + ": not a 16-bit PCM WAV file");
					}
					int frames = (int)(Math.Min(size, b.Length - i - 8) / (2 * channels));
					float[] mono = new float[frames];
					for (int f = 0; f < frames; f++) {
						for (int c = 0; c < channels; c++) {
							mono[f] += BitConverter.ToInt16(b, i + 8 + 2 * (f * channels + c)) / 32768f / channels;
						}
					}
					return mono;
				}
				i += 8 + (int)size + (int)(size & 1);
			}
			throw new InvalidDataException(path + ": no WAV data");
		}
	}

	public sealed class AudioSource : Behaviour {
		public AudioClip clip;
		public bool loop;
		public float volume = 1;

		private bool playing;
		private int startSample;
		private float startTime;

		public bool isPlaying {
			get {
				Advance();
				return playing;
			}
		}

		public int timeSamples {
			get {
				Advance();
				return playing ? Position() : startSample;
			}
			set {
				startSample = value;
				startTime = Time.time;
			}
		}

		/// <summary>Plays the clip from timeSamples on.</summary>
		public void Play() {
			startSample = timeSamples;
			playing = clip != null;
			startTime = Time.time;
		}

		/// <summary>Stops and rewinds to the start.</summary>
		public void Stop() {
			playing = false;
			startSample = 0;
		}

		public void PlayOneShot(AudioClip clip) {
			Engine.Print("sound: " + clip.name);
		}

		/// <summary>The clip's samples of this channel from the play position on, times volume; zeros when not playing.</summary>
		public void GetOutputData(float[] samples, int channel) {
			int position = timeSamples;
			for (int i = 0; i < samples.Length; i++) {
				samples[i] = playing ? clip.data[(position + i) % clip.samples * clip.channels + channel] * volume : 0;
			}
		}

		/// <summary>The position at Play (or the last timeSamples set) plus the samples due since then, wrapped when looping.</summary>
		private int Position() {
			long position = startSample + (long)((Time.time - startTime) * (double)clip.frequency);
			return (int)(loop ? position % clip.samples : position);
		}

		/// <summary>A clip that does not loop stops at its end and rewinds.</summary>
		private void Advance() {
			if (playing && !loop && Position() >= clip.samples) {
				playing = false;
				startSample = 0;
			}
		}
	}

	public sealed class AudioListener : Behaviour {
		public static float volume = 1;
	}
}
