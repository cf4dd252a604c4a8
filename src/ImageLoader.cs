/*
 * Sets UI Image sprites from web URLs or local paths, fetching with BestHTTP and keeping sprites
 * in a dictionary as a memory cache. URLs with a query string also get a disk copy in an imgs
 * folder under persistent data, named by UtilTools.md5String of the part before '?'. LoadImage
 * tries memory, then that disk copy, then a request whose callback saves the copy, shows the
 * sprite with a fade-in and caches it. FetchImage only fills the memory cache ahead of time.
 */
using BestHTTP;
using DG.Tweening;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 加载图片
/// 没有使用AB加载图片（通过文件名的方式去加载或通过网络去加载）
/// </summary>
public class ImageLoader : Singleton<ImageLoader>
{
    //内存缓存
    private Dictionary<string, Sprite> imageMemoryCacheDic;

    public ImageLoader()
    {
        imageMemoryCacheDic = new Dictionary<string, Sprite>();
    }

    /// <summary>
    /// forceNoUseCache skips both memory lookups but not the disk copy, which is then read from
    /// file again.
    /// </summary>
    public void LoadImage(string url, Image image, bool forceNoUseCache = false)
    {
        if (string.IsNullOrEmpty(url) || image == null) return;
        if (imageMemoryCacheDic.ContainsKey(url) && !forceNoUseCache)
        {
            image.sprite = imageMemoryCacheDic[url];
        }
        else
        {
            //在线图片
            if (!url.StartsWith("http") && !File.Exists(url))
            {
                return;
            }
            
            if (url.IndexOf("?") != -1)
            {
                string filePath = url.Split('?')[0];
                // Named by the whole path, as two folders may hold a file of the same name.
                string fileName = UtilTools.md5String(filePath);
                string filePathPost = "imgs";

                string f = Application.persistentDataPath + "/" + filePathPost;
                if (!Directory.Exists(f))
                {
                    Directory.CreateDirectory(f);
                }

                // On a disk hit the memory cache is checked under the hashed name, not under the
                // URL checked above.
                if (File.Exists(Application.persistentDataPath + "/imgs/" + fileName))
                {
                    if ((imageMemoryCacheDic.ContainsKey(fileName) && !forceNoUseCache))
                    {
                        image.sprite = imageMemoryCacheDic[fileName];
                        return;
                    }
                    
                    byte[] bytes = File.ReadAllBytes(Application.persistentDataPath + "/" + filePathPost + "/" + fileName);
                    Texture2D texture = new Texture2D(0, 0, TextureFormat.RGB24, false);
                    texture.LoadImage(bytes);

                    // The sprite covers the whole texture, with its pivot at the bottom-left
                    // corner.
                    Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
                    image.sprite = sprite;
                    if (imageMemoryCacheDic.ContainsKey(fileName))
                    {
                        imageMemoryCacheDic[fileName] = sprite;
                    }
                    else
                    {
                        imageMemoryCacheDic.Add(fileName, sprite);
                    }
                    return;
                }
            }
            // Reached when there is no disk copy, the URL has no '?', or a reload is forced; the
            // response arrives in ImageDownloaded.
            HTTPRequest request = new HTTPRequest(new System.Uri(url), ImageDownloaded);
            request.DisableCache = false;
            // We will set a tag, so when it returns we can decide what to do with the received image.
            request.Tag = image;
            // OK, let's start it!
            Debug.Log("=========url==========" + url);
            
            request.Send();
        }
    }

    /// <summary>
    /// 预加载
    /// 因为加载图片是异步的，在答题界面中，切换太快了，上面的环境导致图片显示不出来（要刷新一下才能显示加载图片）
    /// 所以在切换场景之前先通过预加载先将图片加载到缓存中
    /// </summary>
    /// <param name="url"></param>
    public void FetchImage(string url, bool forceNoUseCache = false)
    {
        // Fetched sprites are cached under the full URL, so a later LoadImage with the same URL is
        // served at its first memory check; no disk copy is written.
        if (string.IsNullOrEmpty(url)) return;
        if (imageMemoryCacheDic.ContainsKey(url) && !forceNoUseCache)
        {
            return;
        }
        //在线图片
        if (!url.StartsWith("http") && !File.Exists(url))
        {
            return;
        }
        HTTPRequest request = new HTTPRequest(new System.Uri(url), ImageFetched);
        request.DisableCache = false;
        request.Tag = null;
        request.Send();
    }

    /// <summary>
    /// Failed or unfinished requests are dropped silently, and the cache is left unchanged.
    /// </summary>
    private void ImageFetched(HTTPRequest req, BestHTTP.HTTPResponse resp)
    {
        if (req.State == HTTPRequestStates.Finished)
        {
            if (resp.IsSuccess)
            {
                string url = req.Uri.OriginalString;

                Texture2D texture = resp.DataAsTexture2D;

                Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);

                if (imageMemoryCacheDic.ContainsKey(url))
                {
                    imageMemoryCacheDic[url] = sprite;
                }
                else
                {
                    imageMemoryCacheDic.Add(url, sprite);
                }
            }
        }
    }

    // Callback function of the request.
    private void ImageDownloaded(HTTPRequest req, BestHTTP.HTTPResponse resp)
    {
        if (req.State == HTTPRequestStates.Finished)
        {
            if (resp.IsSuccess)
            {
                string url = req.Uri.OriginalString;

                if (url.IndexOf("?") != -1)
                {
                    string filePath = url.Split('?')[0];
                    // Named by the whole path, as two folders may hold a file of the same name.
                    string fileName = UtilTools.md5String(filePath);
                    string filePathPost = "imgs";

                    string f = Application.persistentDataPath + "/" + filePathPost;
                    if (!Directory.Exists(f))
                    {
                        Directory.CreateDirectory(f);
                    }
                    // The raw response bytes overwrite any earlier copy, and they are saved even
                    // when Tag does not hold an Image.
                    File.WriteAllBytes(Application.persistentDataPath + "/" + filePathPost + "/" + fileName, resp.Data);
                }

                Image image = req.Tag as Image;
                Texture2D texture = resp.DataAsTexture2D;

                Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);

                // With no Image, the sprite is built but not cached.
                if (image == null)
                {
                    Debug.LogWarning("ImageDownloaded_______image NULL " + url);
                    return;
                }
                image.sprite = sprite;
                
                // DOComplete first ends any running tween; From(false) then fades alpha from 0 up
                // to its current value over half a second.
                image.DOComplete();
                image.DOFade(0f, 0.5f).From(false).SetAutoKill();
                
                if (imageMemoryCacheDic.ContainsKey(url))
                {
                    imageMemoryCacheDic[url] = sprite;
                }
                else
                {
                    // Network sprites are keyed by the full URL, query included.
                    imageMemoryCacheDic.Add(url, sprite);
                }
            }
        }
    }

    /// <summary>
    /// 清除内存缓存
    /// （本地缓存内存后不需要）
    /// </summary>
    public void clearMemoryCache()
    {
        // Only keys without the http prefix are freed, which means the hashed disk-copy names and
        // local paths. Their texture and sprite are destroyed at once, so they must no longer be
        // in use. Keys are removed after the loop because the dictionary cannot change while it is
        // being enumerated.
        List<string> removelist = new List<string>();
        foreach (var item in imageMemoryCacheDic)
        {
            //清除非网络图片
            if (!item.Key.StartsWith("http"))
            {
                UnityEngine.Object.DestroyImmediate(item.Value.texture);
                UnityEngine.Object.DestroyImmediate(item.Value);
                removelist.Add(item.Key);
            }
        }
        foreach (var item in removelist)
        {
            imageMemoryCacheDic.Remove(item);
        }
    }   
}
