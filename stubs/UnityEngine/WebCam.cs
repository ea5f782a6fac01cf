/*
 * Stand-in for the engine: the camera, and Texture2D.LoadImage.
 * WebCamTexture: devices from the setting "cameras" (comma-separated, default one "Camera", empty
 * for none). With the setting "camera" naming a JPEG file, every frame is that picture (decoded once
 * with the machine's libturbojpeg) and the texture takes its size; without it, the texture has the
 * requested size and shows a colour gradient whose blue changes with every frame. A new frame is
 * due at the requested rate while playing (didUpdateThisFrame). GetPixels32 fills the rows top to
 * bottom, as they are in the picture.
 * Texture2D.LoadImage takes a JPEG and sets only the texture's size, read from the SOF0/1/2
 * marker; it answers false for anything else. No pixels are kept.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine {
	public struct WebCamDevice {
		public string name { get; internal set; }
	}

	public sealed class WebCamTexture : Texture {
		private const int TJPF_RGB = 0;

		[DllImport("libturbojpeg.so.0")]
		private static extern IntPtr tjInitDecompress();

		[DllImport("libturbojpeg.so.0")]
		private static extern int tjDecompress2(IntPtr handle, byte[] jpegBuf, ulong jpegSize, byte[] dstBuf, int width, int pitch, int height, int pixelFormat, int flags);

		[DllImport("libturbojpeg.so.0")]
		private static extern int tjDestroy(IntPtr handle);

		private int fps;
		private byte[] picture;
		private bool playing;
		private float startTime;

		public static WebCamDevice[] devices {
			get {
				string names = Engine.Setting("cameras", "Camera");
				string[] split = names == "" ? new string[0] : names.Split(',');
				WebCamDevice[] result = new WebCamDevice[split.Length];
				for (int i = 0; i < split.Length; i++) {
					result[i].name = split[i];
				}
				return result;
			}
		}

		public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS) {
			name = deviceName;
			fps = requestedFPS;
			width = requestedWidth;
			height = requestedHeight;
			string path = Engine.Setting("camera", "");
			if (path != "") {
				picture = DecodeJpeg(path);
			}
		}

		/// <summary>True on the frames in which a new camera frame is due at the requested rate.</summary>
		public bool didUpdateThisFrame {
			get {
				return playing && Frame(Time.time) != Frame(Time.time - Time.deltaTime);
			}
		}

		public void Play() {
			playing = true;
			startTime = Time.time;
		}

		public void Pause() {
			playing = false;
		}

		public void Stop() {
			playing = false;
		}

		/// <summary>Fills width*height pixels row by row, top row first.</summary>
		public Color32[] GetPixels32(Color32[] colors) {
			int frame = Frame(Time.time);
			for (int i = 0; i < width * height; i++) {
				if (picture != null) {
					colors[i] = new Color32(picture[3 * i], picture[3 * i + 1], picture[3 * i + 2], 255);
				} else {
					colors[i] = new Color32((byte)(i % width * 255 / width), (byte)(i / width * 255 / height), (byte)(frame * 16), 255);
				}
			}
			return colors;
		}

		private int Frame(float time) {
			return (int)Math.Floor((time - startTime) * fps);
		}

		/// <summary>The file's pixels as RGB bytes; sets width and height to the picture's.</summary>
		private byte[] DecodeJpeg(string path) {
			byte[] jpeg = File.ReadAllBytes(path);
			int w, h;
			if (!Texture2D.ReadJpegSize(jpeg, out w, out h)) {
				throw new InvalidDataException(path + ": not a JPEG file");
			}
			width = w;
			height = h;
			byte[] rgb = new byte[w * h * 3];
			IntPtr decompressor = tjInitDecompress();
			int failed = tjDecompress2(decompressor, jpeg, (ulong)jpeg.Length, rgb, w, 0, h, TJPF_RGB, 0);
			tjDestroy(decompressor);
			if (failed != 0) {
				throw new InvalidDataException(path + ": the JPEG cannot be decoded");
			}
			return rgb;
		}
	}

	public partial class Texture2D {
		/// <summary>Takes the JPEG's size; false when data is no JPEG.</summary>
		public bool LoadImage(byte[] data) {
			int w, h;
			if (!ReadJpegSize(data, out w, out h)) {
				return false;
			}
			width = w;
			height = h;
			return true;
		}

		/// <summary>Walks the markers from SOI to the first frame header (SOF0, SOF1 or SOF2) and reads its size.</summary>
		internal static bool ReadJpegSize(byte[] data, out int width, out int height) {
			width = 0;
			height = 0;
			if (data.Length < 4 || data[0] != 0xFF || data[1] != 0xD8) {
				return false;
			}
			int i = 2;
			while (i + 4 <= data.Length && data[i] == 0xFF) {
				int marker = data[i + 1];
				if (marker == 0xFF) {
					i++;  // fill byte
				} else if (marker >= 0xC0 && marker <= 0xC2) {
					if (i + 9 > data.Length) {
						return false;
					}
					height = (data[i + 5] << 8) | data[i + 6];
					width = (data[i + 7] << 8) | data[i + 8];
					return true;
				} else if (marker == 0xDA) {
					return false;  // scan data before any frame header
				} else {
					i += 2 + ((data[i + 2] << 8) | data[i + 3]);
				}
			}
			return false;
		}
	}
}
