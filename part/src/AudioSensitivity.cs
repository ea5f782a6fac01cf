/*
 * Shows the audio level as a row of lamps that rises at once and falls slowly. Display lights
 * lamps up to the current peak, yellow below the knob position and red from it upward, and records
 * when the top lamp was reached. While the level stays lower, Update switches off the highest lit
 * lamp once every 0.15 s. CheckLamps recolors lit lamps after the threshold changes.
 */
using UnityEngine;

public class AudioSensitivity : MonoBehaviour {

    private Monitor monitor;

    private int maxLamp;
    private int highestLampDisplayed;
    private float highestLampTimestamp;

    private static float LAMP_RESOLUTION = 1.0f / Monitor.NUMBER_OF_SENSITIVITY_LAMPS;
    private static float LAMP_FADE_OUT = 0.15f;

    public void Initialize (Monitor monitor_) {
        monitor = monitor_;

        maxLamp = 0;
        highestLampDisplayed = 0;
    }

    private void Update () {
        // Lamps fall one at a time, each 0.15 s after the previous change, until they reach the
        // current level.
        if (highestLampDisplayed > maxLamp) {
            if (Time.time > highestLampTimestamp + LAMP_FADE_OUT) {
                monitor.sensitivityLamps[highestLampDisplayed - 1].SetState (Lamp.State.Off);
                highestLampDisplayed--;
                highestLampTimestamp = Time.time;
            }
        }
    }

    public void Display (float max) {
        if (max < Monitor.SENSITIVITY_RASTER) {
            maxLamp = 0;
        } else {
            // The peak is scaled by the lamp count and rounded up, so any level at or above the
            // raster lights at least lamp 1.
            maxLamp = (int) Mathf.Clamp (Mathf.Ceil (max / LAMP_RESOLUTION), 1, Monitor.NUMBER_OF_SENSITIVITY_LAMPS);
            if (maxLamp > highestLampDisplayed) {
                for (int i = highestLampDisplayed; i < maxLamp; i++) {
                    // Loop index i is lamp number i + 1; lamps numbered below the knob position
                    // turn yellow, the rest red.
                    if ((i + 1) < monitor.audioSensitivityKnob.pos) {
                        monitor.sensitivityLamps[i].SetState (Lamp.State.Yellow);
                    } else {
                        monitor.sensitivityLamps[i].SetState (Lamp.State.Red);
                    }
                }
                highestLampDisplayed = maxLamp;
                highestLampTimestamp = Time.time;
            }
        }
    }

    public void CheckLamps (float max) {
        // Lamps up to the new threshold lamp turn yellow, and lit lamps above it switch from
        // yellow to red.
        int maxRed = (int) Mathf.Clamp (Mathf.Ceil (max / LAMP_RESOLUTION), 1, Monitor.NUMBER_OF_SENSITIVITY_LAMPS);
        for (int i = 0; i < maxRed; i++) {
            if (monitor.sensitivityLamps[i].GetState () == Lamp.State.Red) {
                monitor.sensitivityLamps[i].SetState (Lamp.State.Yellow);
            } 
        }

        for (int i = maxRed; i < highestLampDisplayed; i++) {
            if (monitor.sensitivityLamps[i].GetState () == Lamp.State.Yellow) {
                monitor.sensitivityLamps[i].SetState (Lamp.State.Red);
            }
        }
    }
}
