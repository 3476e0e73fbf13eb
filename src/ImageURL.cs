/*
 * Puts a sprite on the Image of the same object, either directly or by downloading it from a URL.
 * A download runs as a coroutine and repeats until it has finished for the URL that is current at
 * that moment, so changing the URL mid-download triggers another pass.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Networking;

[RequireComponent(typeof(Image))]

public class ImageURL : MonoBehaviour {

    private Image myImage;

    public GameObject loading;
	private string currImageURL;
    Sprite spriteImage;
    /// <summary>
    /// True when no download is running. It is set false to start one and true once a download of
    /// the current URL has ended.
    /// </summary>
    private bool isActive;

    void Awake()
    {
        myImage = GetComponent<Image>();
        currImageURL = string.Empty;
        isActive = true;
    }

    void OnEnable()
    {
        // A download stopped by deactivating the object starts again.
        if (!isActive)
        {
            StartCoroutine("DownloadTextureAndApply");
        }
    }

    void Start()
    {
    }

    public void UpdateImageBySprite(Sprite newSprite)
    {

        if (myImage)
        {
            myImage.sprite = newSprite;
        }
        else
        {
            myImage = GetComponent<Image>();
            myImage.sprite = newSprite;
        }
    }

    /// <summary>
    /// Null URLs and URLs shorter than four characters are ignored. The same URL restarts a running
    /// download. A new URL during a download only replaces currImageURL, and the running loop then
    /// fetches it.
    /// </summary>
    public void UpdateImageByURL(string newURL)
    {
        if (newURL == null)
        {
            return;
        }

        if (newURL.Length < 4)
        {
            return;
        }

        if (currImageURL == newURL)
        {
            if (!isActive)
            {
                StopCoroutine("DownloadTextureAndApply");
                StartCoroutine("DownloadTextureAndApply");
            }
        }
        else
        {
            currImageURL = newURL;
            if (isActive)
            {
                isActive = false;
                StartCoroutine("DownloadTextureAndApply");
            }
        }
    }

    IEnumerator DownloadTextureAndApply()
    {
        // Repeats until a download of the current URL ends; a failed one leaves the image as it was.
        while (!isActive)
        {
            string url = currImageURL;
            using (UnityWebRequest www = UnityWebRequestTexture.GetTexture(url))
            {
                yield return www.SendWebRequest();
                Texture2D texture = ((DownloadHandlerTexture)www.downloadHandler).texture;
                if (texture != null)
                {
                    // The previous sprite and its texture are destroyed before they are replaced,
                    // because each download creates new ones.
                    if (spriteImage)
                    {
                        Destroy(spriteImage.texture);
                        Destroy(spriteImage);
                    }
                    spriteImage = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0));
                    spriteImage.texture.filterMode = FilterMode.Point;
                    myImage.sprite = spriteImage;
                }
                // False when currImageURL changed during the request, which sends the loop round
                // again for the new URL.
                isActive = url == currImageURL;
            }
            yield return new WaitForSeconds(1f);
            // After a one-second pause the loading indicator hides and the object's CanvasGroup
            // becomes fully visible; a CanvasGroup must be present whenever loading is set.
            if(loading != null)
            {
                loading.SetActive(false);
                gameObject.GetComponent<CanvasGroup>().alpha = 1;

            }
        }
    }
}
