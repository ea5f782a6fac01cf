/*
 * Sends microphone audio from one device to its peers and plays back the audio that arrives,
 * switching between a recording mode and a playback mode. In recording mode, Update polls a
 * two-second looping microphone clip and cuts it into fixed frames of 2880 samples. Each frame is
 * encoded through native calls and handed to Net. Received packets go through OpusDecode into a
 * looping playback clip, which starts playing once enough samples lie ahead of the play head. In
 * talk-to-baby, the client that holds the button records while the server pauses recording and
 * plays only that client's packets. StartAudio creates the native encoder and decoder that
 * StopAudio destroys, so the two calls pair up.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;

public class AudioManager : MonoBehaviour {

    /// <summary>
    /// The native calls work on raw handles; OpusEncode treats the int returned by EncodeAudio as
    /// the number of bytes written into bOut, starting at the referenced element.
    /// </summary>
    [DllImport ("libopandroid")]
    private static extern IntPtr CreateOpusEncoder();

    [DllImport ("libopandroid")]
    private static extern void DestroyOpusEncoder(IntPtr opusEncoder);

    [DllImport ("libopandroid")]
    private static extern IntPtr CreateOpusDecoder();

    [DllImport ("libopandroid")]
    private static extern void DestroyOpusDecoder(IntPtr opusDecoder);

    [DllImport ("libopandroid")]
    private static extern int EncodeAudio(IntPtr opusEncoder, ref float fIn, ref byte bOut);

    [DllImport ("libopandroid")]
    private static extern int DecodeAudio(IntPtr opusDecoder, ref byte bIn, int len, ref float fOut);

    /// <summary>
    /// Update acts only in Recording and Playback; Off leaves only the knob dragging active.
    /// </summary>
    public enum Modes { Off, Recording, Playback };
    /// <summary>
    /// silentrecording marks that quiet input has already paused the video, so the pause is issued
    /// once and not on every quiet frame.
    /// </summary>
    private enum RecordingModes { stopped, recording, silentrecording };

    /// <summary>
    /// Time of the last frame louder than the sensitivity; frames keep being sent while Time.time
    /// is within the transmit-time window after it.
    /// </summary>
    private float activityTimer;

    public Monitor monitor;
    private Net net;
    private State state;

    private AudioSource output;
    private AudioClip clipPlayback;
    private AudioClip clipRecording;

    private AudioSensitivity audioSensitivity;

    private RecordingModes recordingMode;
    private Modes mode;
    private int lastMicPos;
    private float sensitivity;
    private string defaultDevice;

    /// <summary>
    /// Both looping clips hold LENGTH × 44100 = 88200 samples, and every ring-position wrap below
    /// is taken modulo that count.
    /// </summary>
    private static int LENGTH = 2;
    private static int SERVER_FREQUENCY = 44100;
    private static int CLIENT_FREQUENCY = 44100;
    /// <summary>
    /// Samples that must be buffered ahead of the play head before playback starts; at 44100 Hz
    /// this is about half a second.
    /// </summary>
    private static int PLAYBACK_THRESHOLD = 22500;
    private static int SERVER_SAMPLE_LENGTH = LENGTH * SERVER_FREQUENCY;
    private static int CLIENT_SAMPLE_LENGTH = LENGTH * CLIENT_FREQUENCY;
    /// <summary>
    /// A talk-to-baby press shorter than this many seconds ends with a warning dialog.
    /// </summary>
    private static float TALK_TO_BABY_MINIMUM_TIME= 1.0f;

    /// <summary>
    /// Gate for Update: a new buffering pass starts only after the previous one has set this back
    /// to true.
    /// </summary>
    private bool encodingTaskCompleted;

    private bool isInTalkToBabyMode;
    private int talkToBabyFinger;

    private bool isAudioSensitivityKnobSelected;
    private int audioSensitivityFinger;

    private bool isAudioVolumeKnobSelected;
    private int audioVolumeFinger;

    /// <summary>
    /// Address of the one client currently allowed to talk; the empty string means no client holds
    /// it.
    /// </summary>
    private string ipAddressOfClientInTalkToBaby;

    private float talkToBabyTimer;

    /// <summary>
    /// 2880 samples per encoded frame, about 65 ms at 44100 Hz; the same array size is used for
    /// decoded frames.
    /// </summary>
    private static int OPUS_FRAME_SIZE = 480 * 6;
    private static int OPUS_MAX_BYTE_FRAME_SIZE = 4000;

    /// <summary>
    /// Write position in the playback clip for the next decoded frame, wrapping at
    /// CLIENT_SAMPLE_LENGTH.
    /// </summary>
    private int playbackBufferOffset;
    private int playbackLoopDelta;
    private int playbackLoopLast;
    /// <summary>
    /// Samples played since the last reset; when this passes playbackBufferLength (samples
    /// written), the head has run past fresh data.
    /// </summary>
    private int playbackLoopLength;
    private int playbackBufferLength;
    private int lastConnectedClients;

    private float[] sampleFrame;
    private byte[] opusByteFrame;

    private int opusByteFrameSize;
    private byte[] opusSendBytes;
    private float[] outputSamples;
    private IntPtr opusEncoder;
    private IntPtr opusDecoder;
    private GCHandle opusEncoderHandle;
    private GCHandle opusDecoderHandle;

    /// <summary>
    /// Must run before any other member, because later calls use these references and need the
    /// AudioSource and AudioSensitivity on the same GameObject.
    /// </summary>
    public void Initialize (Monitor m, Net n, State s) {
        monitor = m;
        net = n;
        state = s;

        output = GetComponent<AudioSource> ();

        audioSensitivity = GetComponent<AudioSensitivity> ();
        audioSensitivity.Initialize (monitor);
    }

    public void SetMode () {
        // With the count back at zero, the first recorded frame seen with a client connected sends
        // the continue-video message again.
        lastConnectedClients = 0;

        mode = Modes.Off;
        isInTalkToBabyMode = false;
        isAudioSensitivityKnobSelected = false;

        if (monitor.mode == Monitor.Mode.Server) {
            monitor.talkToBabyButton.Hide ();
            monitor.talkToBabyLamps[0].Hide ();
            monitor.talkToBabyLamps[1].Hide ();
        } else if (monitor.mode == Monitor.Mode.Client) {
            monitor.talkToBabyButton.Show ();
            monitor.talkToBabyLamps[0].Show ();
            monitor.talkToBabyLamps[1].Show ();
        }
    }

    /// <summary>
    /// Starts at most one buffering pass per rendered frame, and only while the microphone reports
    /// that it is recording.
    /// </summary>
    private void Update () {
        if (mode == Modes.Recording) {
            if (encodingTaskCompleted == true) {
                if (recordingMode == RecordingModes.recording || recordingMode == RecordingModes.silentrecording) {
                    if (Microphone.IsRecording (defaultDevice)) {
                        encodingTaskCompleted = false;

                        if (isInTalkToBabyMode) {
                            // The finger that pressed the talk button is tracked by id, so lifting
                            // it anywhere on screen ends the talk.
                            if (monitor.game.gameInput.isTouchUp[talkToBabyFinger]) {
                                StopClientTalkToBaby ();
                            } else {
                                BufferRecordingTalkToBaby ();
                            }
                        } else {
                            BufferRecording ();
                        }
                    }
                }
            }
        } else if (mode == Modes.Playback) {
            if (output.isPlaying == false) {
                if (PlaybackThresholdReached () == true) {
                    StartPlayback ();
                }
            }

            if (output.isPlaying == true) {
                // This is ONLY a preview, so we don't want to change state variables in the monitor etc.
                audioSensitivity.Display (TestOutputVolume ());

                // The play head loops, so a smaller position means it wrapped; for example, last
                // 88000 and now 300 gives 88200 - 88000 + 300 = 500 samples played.
                playbackLoopDelta = (output.timeSamples < playbackLoopLast) ? (CLIENT_SAMPLE_LENGTH - playbackLoopLast + output.timeSamples) : (output.timeSamples - playbackLoopLast);

                playbackLoopLength += playbackLoopDelta;
                playbackLoopLast = output.timeSamples;
                // Once more samples have been played than written, playback pauses, and the reset
                // makes it wait for the threshold again.
                if (playbackLoopLength > playbackBufferLength) {
                    PausePlayback ();
                    audioSensitivity.Display (0);
                }
            }
        }

        if (isAudioSensitivityKnobSelected == true) {
            if (monitor.game.gameInput.isTouchMoved[audioSensitivityFinger] == true) {
                Vector3 p = monitor.game.gui.guiCamera.ScreenToWorldPoint (monitor.game.gameInput.touchPosition[audioSensitivityFinger]);
                Vector3 pLocal = monitor.audioSensitivityKnobBackground.transform.InverseTransformPoint (p);
                // The touch is moved into the knob's local space and clamped to its width, so
                // (xClamped + 0.5) runs from 0 to 1 before it is divided into raster steps.
                float xClamped = Mathf.Clamp (pLocal.x, -0.5f, 0.5f);

                // more efficient would be to use Round instead of compare, but lastPos wouldn't be set, so sound wouldn't be played
                int pos = (int) Mathf.Clamp (Mathf.Round ((xClamped + 0.5f) / Monitor.SENSITIVITY_RASTER), 1, Monitor.NUMBER_OF_SENSITIVITY_LAMPS);
                // The click and the network send happen only when the step changes, while the knob
                // is repositioned on every move.
                if (pos != monitor.audioSensitivityKnob.pos) {
                    state.PlaySound (State.SoundIndex.click.GetHashCode ());
                    SendSensitivityKnobPos (pos);
                }
                monitor.audioSensitivityKnob.SetPositionRemotely (pos);
            }

            if (monitor.game.gameInput.isTouchUp[audioSensitivityFinger] == true) {
                isAudioSensitivityKnobSelected = false;
            }
        }

        if (isAudioVolumeKnobSelected == true) {
            if (monitor.game.gameInput.isTouchMoved[audioVolumeFinger] == true) {
                Vector3 p = monitor.game.gui.guiCamera.ScreenToWorldPoint (monitor.game.gameInput.touchPosition[audioVolumeFinger]);
                Vector3 pLocal = monitor.audioVolumeKnobBackground.transform.InverseTransformPoint (p);
                float xClamped = Mathf.Clamp (pLocal.x, -0.5f, 0.5f);

                // more efficient would be to use Round instead of compare, but lastPos wouldn't be set, so sound wouldn't be played
                int pos = (int) Mathf.Clamp (Mathf.Round ((xClamped + 0.5f) / Monitor.SENSITIVITY_RASTER), 1, Monitor.NUMBER_OF_SENSITIVITY_LAMPS);
                // Uses the same mapping as the sensitivity knob, but volume changes are not sent
                // to the peer.
                if (pos != monitor.audioVolumeKnob.pos) {
                    state.PlaySound (State.SoundIndex.click.GetHashCode ());
                }
                monitor.audioVolumeKnob.SetPositionRemotely (pos);
            }

            if (monitor.game.gameInput.isTouchUp[audioVolumeFinger] == true) {
                isAudioVolumeKnobSelected = false;
            }
        }
    }

    /// <summary>
    /// Both the encoder and the decoder are created in every mode, so talk-to-baby can later swap
    /// directions; only Recording opens the microphone.
    /// </summary>
    public void StartAudio (Modes m) {
        mode = m;
        InitializeRecording ();
        InitializePlayback ();

        if (mode == Modes.Recording) {
            StartRecording ();
        }
    }

    /// <summary>
    /// Frees both native objects and their handles, so it should follow a matching StartAudio.
    /// </summary>
    public void StopAudio () {
        StopRecording ();
        StopPlayback ();

        mode = Modes.Off;
        isInTalkToBabyMode = false;

        monitor.talkToBabyLamps[0].SetState (Lamp.State.Off);
        monitor.talkToBabyLamps[1].SetState (Lamp.State.Off);
    }

    private void InitializeRecording () {
        // With no microphone the empty name asks for the default device, which records nothing.
        defaultDevice = Microphone.devices.Length > 0 ? Microphone.devices[state.GetPreferenceMicrophoneDevice ()] : string.Empty;
        sampleFrame = new float[OPUS_FRAME_SIZE];
        opusByteFrame = new byte[OPUS_MAX_BYTE_FRAME_SIZE];

        opusEncoder = CreateOpusEncoder ();
        // The handle is freed in StopRecording, right after the encoder is destroyed.
        opusEncoderHandle = GCHandle.Alloc (opusEncoder);
    }

    private void StartRecording () {
        recordingMode = RecordingModes.recording;
        clipRecording = Microphone.Start (defaultDevice, true, LENGTH, SERVER_FREQUENCY);

        // Setting the timer back by the whole window means the window has already expired, so
        // nothing is sent until a frame crosses the sensitivity, unless InstantSound is chosen.
        activityTimer = Time.time - GetPreferenceTransmitTimeInSeconds ();

        // Microphone.Start begins a new clip, so reading restarts at sample 0.
        lastMicPos = 0;
        encodingTaskCompleted = true;
        ipAddressOfClientInTalkToBaby = string.Empty;
    }

    public void ContinueRecording () {
        // this should only be called from within Game; the if makes sure it can not called otherwise, too
        if (mode == Modes.Recording) {
            // Restarts the transmit window from now, so frames keep being sent without loud input.
            activityTimer = Time.time;
        }
    }

    /// <summary>
    /// Runs one last buffering pass so that a completed frame is handled before the microphone is
    /// ended.
    /// </summary>
    private void PauseRecording () {
        recordingMode = RecordingModes.stopped;
        BufferRecording ();
        Microphone.End (defaultDevice);
    }

    private void StopRecording () {
        PauseRecording ();

        DestroyOpusEncoder (opusEncoder);
        opusEncoderHandle.Free ();
    }

    private void InitializePlayback () {
        // A mono looping clip of 88200 samples at 44100 Hz; decoded frames are written into it and
        // wrap together with the play head.
        clipPlayback = AudioClip.Create ("playback", CLIENT_SAMPLE_LENGTH, 1, CLIENT_FREQUENCY, false, false);
        output.clip = clipPlayback;
        output.loop = true;

        sampleFrame = new float[OPUS_FRAME_SIZE];
        // Holds the latest 1024 output samples for the level display.
        outputSamples = new float[1024];

        opusDecoder = CreateOpusDecoder ();
        opusDecoderHandle = GCHandle.Alloc (opusDecoder);

        ResetPlayback ();
    }

    private void StartPlayback () {
        // The start sound plays only when the preference is 0 and not during talk-to-baby.
        if (state.GetPreferenceStartStopSound () == 0 && !isInTalkToBabyMode) {
            state.PlaySound (State.SoundIndex.startrecord.GetHashCode ());
        }

        output.Play ();
    }

    private void PausePlayback () {
        // The stop sound is only played if audio was actually playing.
        if (output.isPlaying) {
            if (state.GetPreferenceStartStopSound () == 0 && !isInTalkToBabyMode) {
                state.PlaySound (State.SoundIndex.stoprecord.GetHashCode ());
            }
        }

        output.Stop ();

        // The reset zeroes every counter and the play head, so any audio still buffered is
        // dropped.
        ResetPlayback ();
    }

    private void StopPlayback () {
        PausePlayback ();

        DestroyOpusDecoder (opusDecoder);
        opusDecoderHandle.Free ();
    }

    private void ResetPlayback () {
        playbackBufferOffset = 0;
        playbackLoopDelta = 0;
        playbackLoopLast = 0;
        playbackLoopLength = 0;
        playbackBufferLength = 0;

        output.timeSamples = 0;
    }

    /// <summary>
    /// Playback is paused before the microphone starts; both the client starting a talk and the
    /// server ending one use this.
    /// </summary>
    private void StartRecordAfterTalkToBaby () {
        PausePlayback ();

        mode = Modes.Recording;
        StartRecording ();
    }

    private void StartPlaybackAfterTalkToBaby () {
        PauseRecording ();
        ResetPlayback ();
        mode = Modes.Playback;
    }

    public void StartClientTalkToBaby (mygui.GUIEvent e) {
        if (e.type == mygui.MyGUI.GUIEventType.TouchDown) {
            // The flag is set before the switch so that PausePlayback inside it skips the stop
            // sound.
            isInTalkToBabyMode = true;
            talkToBabyFinger = e.fingerID;

            monitor.talkToBabyLamps[0].SetState (Lamp.State.Red);
            monitor.talkToBabyLamps[1].SetState (Lamp.State.Red);

            StartRecordAfterTalkToBaby ();
            net.SendStartServerTalkToBaby ();
            talkToBabyTimer = Time.time;
        }
    }

    public void StopClientTalkToBaby () {
        // The flag is cleared first, so the start sound plays normally when the threshold later
        // starts playback.
        isInTalkToBabyMode = false;

        monitor.talkToBabyLamps[0].SetState (Lamp.State.Off);
        monitor.talkToBabyLamps[1].SetState (Lamp.State.Off);

        StartPlaybackAfterTalkToBaby ();
        net.SendStopServerTalkToBaby ();

        // Example: pressed at 10.0 s and released at 10.6 s; 10.6 < 10.0 + 1.0, so the warning is
        // shown.
        if (Time.time < talkToBabyTimer + TALK_TO_BABY_MINIMUM_TIME) {
            monitor.ToDialog (Monitor.DialogType.Warning, state.GetDialog (State.DialogMessage.RecordingTooShort.GetHashCode ()), state.GetDialog (State.DialogMessage.RecordingTooShortText.GetHashCode ()));
        }
    }

    public void StartServerTalkToBaby (string ipAddress) {
        // store IP address as identifier for possible multiple devices - server will pause video, though,
        // will be started by monitor after 10s and activates playback with this isInTalkToBabyMode-flag
        if (ipAddressOfClientInTalkToBaby == string.Empty || ipAddressOfClientInTalkToBaby == ipAddress) {
            isInTalkToBabyMode = true;
            ipAddressOfClientInTalkToBaby = ipAddress;

            StartPlaybackAfterTalkToBaby ();
        } else {
            Game.MyDebug ("Only 1 device can TalkToBaby at the same time!");
        }
    }

    public void StopServerTalkToBaby (string ipAddress) {
        // An empty stored address also accepts a stop from any caller and restarts recording.
        if (ipAddressOfClientInTalkToBaby == string.Empty || ipAddressOfClientInTalkToBaby == ipAddress) {
            ipAddressOfClientInTalkToBaby = string.Empty;
            StartRecordAfterTalkToBaby ();

            // The flag is cleared only after the switch, so PausePlayback inside it skips the stop
            // sound.
            isInTalkToBabyMode = false;
        }
    }

    // if client which is currently in TalkToBaby Mode disconnects, make sure, TalkToBaby can be used again
    public void CheckForOpenTalkToBabyConnection (string ipAddress) {

        if (ipAddressOfClientInTalkToBaby == ipAddress) {
            StopServerTalkToBaby (ipAddress);
        }
    }

    /// <summary>
    /// Measures how far the microphone has advanced past the last read position, counting across
    /// the wrap of the looping clip.
    /// </summary>
    private void BufferRecording () {
        int micpos = Microphone.GetPosition (defaultDevice);
        if (micpos != lastMicPos) {
            int length;
            if (micpos > lastMicPos) {
                length = micpos - lastMicPos;
            } else {
                // Example: lastMicPos 87000 and micpos 2000 gives 88200 - 87000 + 2000 = 3200
                // samples.
                length = SERVER_SAMPLE_LENGTH - lastMicPos + micpos;
            }

            // new Opus frame complete
            if (length > OPUS_FRAME_SIZE) {
                clipRecording.GetData (sampleFrame, lastMicPos);
                lastMicPos += OPUS_FRAME_SIZE;
                if (lastMicPos >= SERVER_SAMPLE_LENGTH) {
                    // Continuing the example: 87000 + 2880 = 89880, which wraps to 1680.
                    lastMicPos -= SERVER_SAMPLE_LENGTH;
                }

                float v = TestInputVolume ();
                // A frame is sent when InstantSound is set, when the transmit window is still
                // open, or when its peak exceeds the sensitivity.
                if (state.GetPreferenceTransmitTime () == State.TransmitTime.InstantSound.GetHashCode () ||
                    activityTimer + GetPreferenceTransmitTimeInSeconds () > Time.time || v > sensitivity) {

                    recordingMode = RecordingModes.recording;
                    OpusEncode ();

                    if (v > sensitivity) {
                        activityTimer = Time.time;
                    }

                    if (Net.connectedClients > 0) {
                        net.SendAudio (opusSendBytes);
                    }

                    // re-start video when the first client connects (could also be done in Net.OnClientConnected)
                    if (Net.connectedClients != lastConnectedClients) {
                        lastConnectedClients = Net.connectedClients;

                        // only first client reads server video again, but that way, video will be running sometimes even if no client is connected
                        net.SendContinueVideoToClients ();
                    }

                    // set preview video of all clients
                    monitor.ContinueVideo ();
                } else if (recordingMode != RecordingModes.silentrecording && monitor.isVideoPreviewNotSelected ()) {
                    monitor.PauseVideo ();
                    recordingMode = RecordingModes.silentrecording;
                }

                // Feeds the frame's peak to the level meter whether or not the frame was sent.
                audioSensitivity.Display (v);
            }
        }
        encodingTaskCompleted = true;
    }

    /// <summary>
    /// Uses the same frame slicing as BufferRecording, but sends every frame on the talk-to-baby
    /// channel, with no sensitivity gate, no video handling and no meter update.
    /// </summary>
    private void BufferRecordingTalkToBaby () {
        int micpos = Microphone.GetPosition (defaultDevice);
        if (micpos != lastMicPos) {
            int length;
            if (micpos > lastMicPos) {
                length = micpos - lastMicPos;
            } else {
                length = SERVER_SAMPLE_LENGTH - lastMicPos + micpos;
            }

            // new Opus frame complete
            if (length > OPUS_FRAME_SIZE) {
                clipRecording.GetData (sampleFrame, lastMicPos);
                lastMicPos += OPUS_FRAME_SIZE;
                if (lastMicPos >= SERVER_SAMPLE_LENGTH) {
                    lastMicPos -= SERVER_SAMPLE_LENGTH;
                }

                recordingMode = RecordingModes.recording;
                OpusEncode ();

                if (Net.connectedClients > 0) {
                    net.SendAudioTalkToBaby (opusSendBytes);
                }
            }
        }

        encodingTaskCompleted = true;
    }

    /// <summary>
    /// Returns the largest absolute sample in the frame; for example, a frame with -0.4 and 0.3
    /// yields 0.4.
    /// </summary>
    private float TestInputVolume () {
        float max = 0;
        for (int i = 0; i < sampleFrame.Length; i++) {
            max = Mathf.Max (max, Mathf.Abs (sampleFrame[i]));
        }
        return max;
    }

    private float TestOutputVolume () {
        float max = 0;

        // Reads the most recent output samples of channel 0 into the reused buffer.
        output.GetOutputData (outputSamples, 0);
        for (int i = 0; i < outputSamples.Length; i++) {
            max = Mathf.Max (max, Mathf.Abs (outputSamples[i]));
        }

        return max;
    }

    private void OpusEncode () {
        opusByteFrameSize = EncodeAudio (opusEncoder, ref sampleFrame[0], ref opusByteFrame[0]);
        // A new array sized to the returned count is made for each frame, so the bytes handed to
        // Net are not changed by the next encode into the reused opusByteFrame.
        opusSendBytes = new byte [opusByteFrameSize];
        System.Array.Copy (opusByteFrame, 0, opusSendBytes, 0, opusByteFrameSize);

        encodingTaskCompleted = true;
    }

    /// <summary>
    /// Returns true when the samples between the play head and the write offset exceed the
    /// threshold; with nothing written since the reset, it stays false.
    /// </summary>
    private bool PlaybackThresholdReached () {
        if (playbackBufferLength != 0) {
            int length = 0;
            if (output.timeSamples < playbackBufferOffset) {
                // Example: head 1000 and offset 30000 gives 29000 > 22500, so playback starts.
                length = playbackBufferOffset - output.timeSamples;
            } else {
                // The head is at or past the offset, so the distance is counted around the loop.
                length = CLIENT_SAMPLE_LENGTH - output.timeSamples + playbackBufferOffset;
            }

            if (length > PLAYBACK_THRESHOLD) {
                return true;
            } else {
                return false;
            }
        } else {
            return false;
        }
    }

    public void OpusDecode (byte[] opusBytes, string ipAddress) {
        // During talk-to-baby, packets from any address other than the talking client are dropped.
        if (isInTalkToBabyMode && ipAddressOfClientInTalkToBaby != ipAddress) {
            return;
        }

        DecodeAudio (opusDecoder, ref opusBytes[0], opusBytes.Length, ref sampleFrame[0]);
        clipPlayback.SetData (sampleFrame, playbackBufferOffset);

        // Each packet adds one frame of 2880 samples; for example, an offset of 87000 becomes
        // 89880 and wraps to 1680.
        playbackBufferLength += sampleFrame.Length;
        playbackBufferOffset += sampleFrame.Length;
        if (playbackBufferOffset >= CLIENT_SAMPLE_LENGTH) {
            playbackBufferOffset -= CLIENT_SAMPLE_LENGTH;
        }
    }

    /// <summary>
    /// Begins a drag of the volume knob, which Update follows until this finger is lifted.
    /// </summary>
    public void ToSelectVolume (mygui.GUIEvent e) {
        if (e.type == mygui.MyGUI.GUIEventType.TouchDown) {
            isAudioVolumeKnobSelected = true;
            e.guiObject.PlaySound ();
            audioVolumeFinger = e.fingerID;
        }
    }

    public void SetVolume (int pos) {
        output.volume = pos / Monitor.SENSITIVITY_LAMPS_RASTER_STEPS;

        // Stores the knob step as a preference, separate from the volume derived from it.
        state.SetPreferenceVolumeKnobPos(pos);
    }

    public void ToSelectSensitivity(mygui.GUIEvent e) {
        if (e.type == mygui.MyGUI.GUIEventType.TouchDown) {
            isAudioSensitivityKnobSelected = true;
            e.guiObject.PlaySound ();
            audioSensitivityFinger = e.fingerID;
        }
    }

    public void SetSensitivity(int pos) {
        // The threshold is the step times the raster, and BufferRecording compares each frame's
        // peak against it.
        sensitivity = pos * Monitor.SENSITIVITY_RASTER;
        state.SetPreferenceSensitivityKnobPos(pos);
        audioSensitivity.CheckLamps(sensitivity);
    }

    /// <summary>
    /// Applies a position received from the peer without calling SendSensitivityKnobPos.
    /// </summary>
    public void ReceiveSensitivityKnobPos(int pos) {
        SetSensitivity(pos);
        monitor.audioSensitivityKnob.SetPositionRemotely(pos);
    }

    public void SendSensitivityKnobPos(int pos) {
        net.SendSensitivityKnobPos(pos);
    }

    public void ResetAudioActivityTimer () {
        activityTimer = Time.time;
    }

    /// <summary>
    /// Maps preference indexes 0 to 3 to 5, 15, 30 or 60 seconds; any other value falls back to 5.
    /// </summary>
    private int GetPreferenceTransmitTimeInSeconds () {
        switch (state.GetPreferenceTransmitTime ()) {
            case 0:
                return 5;
            case 1:
                return 15;
            case 2:
                return 30;
            case 3:
                return 60;
            default:
                return 5;
        }
    }

    private void OnDisable () {
    }
}
