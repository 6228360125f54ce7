using UnityEngine;
using System.IO;

public class DynamicTextureWrite : MonoBehaviour {

    // Use this for initialization
    public Texture2D InputTexture;
	void Start () {
        // The output matches the input's size, so InputTexture must be assigned and CPU-readable
        // for GetPixel to work.
        Texture2D myTexture = new Texture2D(InputTexture.width, InputTexture.height);
        for (int y = 0; y < myTexture.height; y++)
        {
            for (int x = 0; x < myTexture.width; x++)
            {
                // Pick a stripe color for each pixel
                Color renderColor;
                // Diagonal bands repeat every 102 pixels: 0-24 red, 25-50 quarter blue, 51-75 half
                // blue, 76-101 three-quarter blue.
                int modulo = (x+y)%102;
                if (modulo < 25)
                {
                    renderColor = Color.red;
                }
                else if (modulo >= 25 && modulo < 51)
                {
                    renderColor = Color.Lerp(Color.red, Color.blue, 0.25f);
                }
                else if (modulo >= 51 && modulo < 76)
                {
                    renderColor = Color.Lerp(Color.red, Color.blue, 0.5f);
                }
                else
                {
                    renderColor = Color.Lerp(Color.red, Color.blue, 0.75f);

                }

                // Each output pixel is an even 50/50 mix of the input pixel and the band colour.
                Color inputColor = InputTexture.GetPixel(x, y);

                // Blend the input texture with the stripe color
                myTexture.SetPixel(x, y, inputColor * 0.5f + renderColor * 0.5f);
            }
        }

        // Apply all SetPixel calls
        myTexture.Apply();

        // Writes under Assets/Resources so DynamicTextureRead can load it by the path
        // "_RenderTextures/TestTexture".
        string textFilePath = Application.dataPath + "/Resources/_RenderTextures/TestTexture.png";

        // Encode texture into PNG
        byte[] bytes = myTexture.EncodeToPNG();
        FileStream file = File.Open(textFilePath, FileMode.Create);
        BinaryWriter binary = new BinaryWriter(file);
        binary.Write(bytes);
        // Closing the FileStream flushes the PNG bytes to disk.
        file.Close();

        //Load the object with renderer component. (a plane, sphere etc.)
        GetComponent<Renderer>().material.mainTexture = InputTexture;
    }
}
