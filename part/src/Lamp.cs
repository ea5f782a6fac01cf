/*
 * Holds one lamp's color and shows it by mapping its image to one quadrant of a 2×2 sprite sheet.
 * SetState updates the stored state and the UVs together, so GetState always matches what is shown
 * once an image is present.
 */
using UnityEngine;

public class Lamp {
    public enum State { Off, Red, Yellow, Green };

    private State state;

    private Vector2 uv0;
    private Vector2 uv1;

    private mygui.Image image;

    public Lamp (mygui.Image image_) {
        image = image_;
        SetState (State.Off);
    }

    public void SetState (State s) {
        state = s;
        SetUVs ();

        // The mapping is only pushed when image tests true; the state is stored either way.
        if (image) {
            image.SetUVMapping (new Vector4 (uv0.x, uv0.y, uv1.x, uv1.y));
        }
    }

    public State GetState () {
        return state;
    }

    private void SetUVs () {
        // Off uses the upper left quadrant, Red the upper right, Yellow the lower left and Green
        // the lower right, each half the sheet wide and tall.
        switch (state) {
            case State.Off:
                uv0 = new Vector2 (0, 0.5f);
                uv1 = new Vector2 (0.5f, 1);
                break;
            case State.Red:
                uv0 = new Vector2 (0.5f, 0.5f);
                uv1 = new Vector2 (1, 1);
                break;
            case State.Yellow:
                uv0 = new Vector2 (0, 0);
                uv1 = new Vector2 (0.5f, 0.5f);
                break;
            case State.Green:
                uv0 = new Vector2 (0.5f, 0);
                uv1 = new Vector2 (1, 0.5f);
                break;
        }
    }

    public void Hide () {
        image.Hide ();
    }

    public void Show () {
        image.Show ();
    }
}
