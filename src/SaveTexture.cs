/*
 * Copies what rdCam renders into a reused size-by-size buffer and returns a new texture rebuilt
 * from its PNG encoding, so each result is separate from the buffer.
 */
using UnityEngine;

public class SaveTexture : MonoBehaviour
{
    public Camera rdCam;

    //texture that will be saved
    public Texture2D m_screenShot;
    public int size = 128;

    public void Begin()
    {
        //enable the camera that records the terrain
        rdCam.gameObject.SetActive(true);
    }

    void Awake()
    {
        // Built once, so changing size later does not resize the buffer.
        m_screenShot = new Texture2D(size, size, TextureFormat.ARGB32, false);
    }


    public Texture2D CaptureImage()
    {
        //set the active RenderTexture as the one of our cam
        RenderTexture.active = rdCam.targetTexture;

        //transfert the target texture data to the texture 
        m_screenShot.ReadPixels(new Rect(0, 0, size, size), 0, 0);

        RenderTexture.active = null;

        //encode the image to PNG
        byte[] bytes = m_screenShot.EncodeToPNG();

        Texture2D texture = new Texture2D(size, size);
        texture.LoadImage(bytes);

        return texture;
    }

    public void SaveCapture(string szname)
    {
    }
}
