/*
 * Plays a two-ring burst around a point and then runs a follow-up delegate. Initialize must run
 * first to reparent the rings and record endSize and the outer ring's colour. StartEffect then
 * resets both rings and sets Animate1, and Update drives the phases: the outer ring grows and
 * spins, and once it passes half of endSize the counter-rotating inner ring joins. Both then fade
 * until the outer ring reaches endSize.
 */
using UnityEngine;

namespace mygui
{
	public class ButtonEffect : MonoBehaviour {
	
		public enum Mode {Off = 0, Animate1 = 1, Animate2 = 2}
	
		public int id = -1;

		private static float START_SCALE = 0.01f;
		private static float TRANSITION_SPEED = 300f;


		private TouchDelegate touchDelegateAfterPhase1;
		private Transform backgroundOuter;
		private Transform backgroundInner;

		public Mode mode = Mode.Off;

		private Color startColor;
		private Vector3 startScale;
		private float endSize; 
		
		void Awake(){
			id = gameObject.GetInstanceID();
		}
		
		public void Initialize(MyGUI mG, Vector3 scale, Transform backgroundOuter_, Transform backgroundInner_){
			backgroundOuter = backgroundOuter_;
			backgroundInner = backgroundInner_;
			backgroundOuter.parent = transform;
			backgroundInner.parent = transform;

			transform.localScale = scale;
			endSize = scale.x;
			startColor = backgroundOuter.renderer.material.color;
			backgroundOuter.renderer.enabled = false;
			backgroundInner.renderer.enabled = false;
			mode = Mode.Off;
		}

		void Update () {
			if (mode == Mode.Animate1) {
				// Maximale Scale erreicht?
				backgroundOuter.localScale += startScale * TRANSITION_SPEED * Time.deltaTime;
				backgroundOuter.Rotate(Vector3.forward, 1f);
	
				if (backgroundOuter.lossyScale.x > endSize / 2) {
					mode = Mode.Animate2;
					backgroundInner.renderer.enabled = true;
				}
			}
			
			// This is a plain if, so the frame that switches phase already runs phase two.
			if (mode == Mode.Animate2) {
				backgroundOuter.localScale += startScale * TRANSITION_SPEED * Time.deltaTime;
				backgroundInner.localScale += startScale * TRANSITION_SPEED * Time.deltaTime * 3;
	
				backgroundOuter.Rotate(Vector3.forward, 1f);
				backgroundInner.Rotate(Vector3.forward, -1f);
				
				var color = backgroundOuter.renderer.material.color;
				// With endSize 1, alpha is 1 at a world width of 0.5 and falls to 0 at 1.0, which
				// is when the effect ends.
				color = new Color(color.r, color.g, color.b, 1f - (backgroundOuter.lossyScale.x - endSize / 2) * 2 / endSize);
				
				backgroundOuter.renderer.material.color = color;
				backgroundInner.renderer.material.color = color;

				if (backgroundOuter.lossyScale.x > endSize){
					mode = Mode.Off;
					backgroundInner.renderer.enabled = false;
					backgroundOuter.renderer.enabled = false;
					// Mode is set to Off before the callback, so a callback that calls StartEffect
					// again keeps its restart.
					touchDelegateAfterPhase1();
				}
			}
		}

		public void StartEffect(Vector3 pos, TouchDelegate touchDelegateAfterPhase1_) {
			touchDelegateAfterPhase1 = touchDelegateAfterPhase1_;
			
			transform.position = pos;
			mode = Mode.Animate1;
			startScale = new Vector3(START_SCALE, START_SCALE, 1f);
			backgroundOuter.localScale = startScale;
			backgroundOuter.renderer.enabled = true;
			backgroundInner.localScale = startScale;
			
			backgroundOuter.renderer.material.color = startColor;
			backgroundInner.renderer.material.color = startColor;
		}

		public Vector3 GetSize() {
			return transform.lossyScale;
		}
	}
}
