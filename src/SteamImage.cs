/*
 * Builds textures for a RawImage on the same GameObject, either from Steam image pixel data or
 * from a web download. Both paths end in ApplyTexture, which subclasses can override to send the
 * texture elsewhere.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class SteamImage : MonoBehaviour
{
    public void LoadTextureFromImage(Steamworks.Data.Image img)
    {
        Texture2D newTexture = new Texture2D((int)img.Width, (int)img.Height);

        for (int x = 0; x < img.Width; x++)
        {
            for (int y = 0; y < img.Height; y++)
            {
                Steamworks.Data.Color pCol = img.GetPixel(x, y);

                // Steam rows are flipped on write because Unity textures count rows from the
                // bottom; with height 4, source row 0 lands in row 3.
                newTexture.SetPixel(x, (((int)img.Height) - 1 - y), new Color32(pCol.r, pCol.g, pCol.b, pCol.a));
            }
        }

        // SetPixel changes stay on the CPU copy until Apply uploads them, so skipping it would
        // show a blank texture.
        newTexture.Apply();
        ApplyTexture(newTexture);
    }

    public async Task LoadTextureFromUrl(string url)
    {
        UnityWebRequest request = UnityWebRequestTexture.GetTexture(url, true);

        UnityWebRequestAsyncOperation actorCreatedOperation
                    = request.SendWebRequest();
        // The request is polled every 10 ms rather than awaited directly, so the method resumes
        // through Task scheduling.
        while (!actorCreatedOperation.isDone)
            await Task.Delay(10);

        // On a network or HTTP error the method returns quietly, and the current texture stays in
        // place.
        if (request.isNetworkError || request.isHttpError)
        {
            return;
        }
        else
        {
            DownloadHandlerTexture texHandle = request.downloadHandler as DownloadHandlerTexture;
            // Naming the texture after its URL makes downloaded textures identifiable at runtime.
            texHandle.texture.name = url;
            ApplyTexture(texHandle.texture);
        }
    }

    public virtual void ApplyTexture(Texture2D texture)
    {
        RawImage img = GetComponent<RawImage>();
        if (img != null)
        {
            img.texture = texture;
        }
    }
}
