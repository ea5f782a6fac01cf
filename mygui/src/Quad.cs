/*
 * Reports a quad's size and corner points from its renderer's world-space bounds; the renderer is
 * cached in Awake, so the getters rely on Awake having run.
 */
using UnityEngine;


namespace mygui {
public class Quad : MonoBehaviour {
	public Renderer myRenderer;
	
	
	void Awake() {
		myRenderer = GetComponent<Renderer>();
	}
	
	
	public Vector3 GetSize() {
		return new Vector3(myRenderer.bounds.size.x, myRenderer.bounds.size.y, 1);
	}

	
	public Vector3 GetBottomLeft() {
		return new Vector3(myRenderer.bounds.min.x,  myRenderer.bounds.min.y, myRenderer.bounds.min.z);
	}
	
	
	public Vector3 GetTopRight() {
		// Uses the minimum z like the other corners, so all corner points share the bounds' front
		// depth.
		return new Vector3(myRenderer.bounds.max.x,  myRenderer.bounds.max.y, myRenderer.bounds.min.z);
	}
	
	
	public Vector3 GetTopLeft() {
		return new Vector3(myRenderer.bounds.min.x,  myRenderer.bounds.max.y, myRenderer.bounds.min.z);
	}
	
	
	public Vector3 GetCenter() {
		return myRenderer.bounds.center;
	}
}
}
