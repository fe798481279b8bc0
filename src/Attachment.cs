using System;
using System.IO;

/// <summary>
/// Holds a file as base64 for a request; isValid is false when the file is missing or over the
/// limit.
/// </summary>
[Serializable]
public class Attachment
{
    public string name;
    public string content;
    public bool isValid = false;

    public Attachment(string path)
    {
        // Check to make sure the file exists at the given path before trying to use it
        if (!File.Exists(path))
        {
            return;
        }

        //If screenshot is a .jpg, write a lower quality copy of it

        if (Path.GetExtension(path) == "jpg")
        {
            byte[] FileData = File.ReadAllBytes(UnityEngine.Application.persistentDataPath + "/IssueScreenshot.jpg");
            UnityEngine.Texture2D Tex2D = new UnityEngine.Texture2D(1, 1);
            UnityEngine.ImageConversion.LoadImage(Tex2D, FileData);

            byte[] imageBytes = UnityEngine.ImageConversion.EncodeToJPG(Tex2D, 25);


            File.WriteAllBytes(UnityEngine.Application.persistentDataPath + "/IssueScreenshot_Comp.jpg", imageBytes);
        }

        // Check for large files
        FileInfo info = new FileInfo(path);
        // Files above 5,000,000 bytes (about 4.8 MiB) are refused.
        if (info.Length > 5000000)
        {
            UnityEngine.Debug.Log("Tried to make an attachment that was too big: file is " + info.Length + " bytes");
            return;
        }

        // Reads from a temporary copy, deleted after encoding.
        string attachmentPath = path + "_attachment";
        File.Copy(path, attachmentPath);

        name = Path.GetFileName(path);
        byte[] bytes = File.ReadAllBytes(attachmentPath);
        content = Convert.ToBase64String(bytes);
        File.Delete(attachmentPath);

        isValid = true;
    }
}
[Serializable]
public class Attachments
{
    public Attachment[] files;
}
