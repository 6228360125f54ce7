using UnityEngine;

public class DynamicTextureRead : MonoBehaviour {

	// Use this for initialization
	void Start () {
        // Load the Texture2D asset at the specified path
        Texture2D temp = Resources.Load("_RenderTextures/TestTexture", typeof(Texture2D)) as Texture2D;
        // Resources.Load returns null when the asset is missing, so the material then gets a null
        // main texture.
        GetComponent<Renderer>().material.mainTexture = temp;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
