using System.IO;
using UnityEngine;

public class CacheController : Singleton<CacheController> 
{
    public override void Awake()
    {
        base.Awake();
    }

    public string CheckCache(string url, ref bool isCache)
    {
        string directory = string.Empty;
        string path= string.Empty;
        directory = Application.dataPath + "/StreamingAssets/cache/";
        if (!Directory.Exists(directory))
        {
            Directory.CreateDirectory(directory);
        }
        if (string.IsNullOrEmpty(url))
        {
            return url;
        }
        // The file name is url.GetHashCode(), so any two urls with the same hash map to one file.
        directory = directory + "/" + url.GetHashCode();
		bool doesItExistInCache = false;

		doesItExistInCache = File.Exists(directory);

		if (doesItExistInCache) {	

			var lastTimeChanged = File.GetLastWriteTimeUtc (directory);

			var now = System.DateTime.UtcNow;

			double hoursSinceLastChange = now.Subtract (lastTimeChanged).TotalHours;


			// A file last written more than 300 hours ago counts as a miss: one written 301 hours
			// ago returns the url, so the caller downloads again.
			if (hoursSinceLastChange > 300) {
				doesItExistInCache = false;
			}
		}

        if (File.Exists(directory) && doesItExistInCache != false)
        {
            isCache = true;
            path = "file://" + directory;
        }
        else
        {
            isCache = false;
            path = url;
        }
        return path;
    }

    public void SaveInCache (string url, WWW www)
    {
        if (!Directory.Exists(PathToImageDirectory()))
        {
            Directory.CreateDirectory(PathToImageDirectory());
        }
        File.WriteAllBytes(PathToImageCache(url), www.bytes);
    }

    public Texture2D LoadImage(string url)
    {
        // Decoding replaces the 4x4 DXT1 placeholder with the image's own size; File.ReadAllBytes
        // throws if the file is absent, so CheckCache should report a hit first.
        Texture2D texture = new Texture2D(4, 4, TextureFormat.DXT1, false);
        texture.LoadImage(File.ReadAllBytes(PathToImageCache(url)));
        texture.Apply();
        return texture;
    }

    private string PathToImageCache (string imageName)
    {
        string path = string.Empty;
        path = Application.dataPath + "/StreamingAssets/cache/";
        path = path + "/" + imageName.GetHashCode();
        return path;
    }

    private string PathToImageDirectory ()
    {
        string path = string.Empty;
        path = Application.dataPath + "/StreamingAssets/cache/";
        return path;
    }
}
