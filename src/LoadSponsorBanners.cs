/*
 * Shows a sponsor banner image on a material, cached as banners.jpg in the persistent data folder
 * so the last downloaded image appears at start-up before any network reply. Update retries the
 * download every 30 seconds of unscaled time until one succeeds. The coroutine then re-encodes the
 * texture to JPG, overwrites the cache file and reloads it onto _mat.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class LoadSponsorBanners : MonoBehaviour
{
    public static LoadSponsorBanners instance{ get; private set; }

    private string _dataPath;
    private RequestStatus _requestStatus = RequestStatus.NotSent;
    private float _timeBetweenRequests = 30.0f;   // time in seconds
    private float _timeToNextRequest;

    public Material _mat;

    void Awake()
    {
        if ( instance != null)
        {
            DestroyImmediate(this);
            return;
        }

        instance = this;
    }

    void Start()
    {
        // The cache path must be set before LoadImage runs, whether from here or from
        // DownloadImage.
        _dataPath = Application.persistentDataPath+"/banners.jpg";

        if (_mat == null)
        {
            Debug.LogError("No Material attached to "+name);
            Destroy(this);
            return;
        }

        LoadImage();
    }

    void Update()
    {
        // check for sponsor banners update
        if (_requestStatus != RequestStatus.Succeeded)
        {
            if ( (_requestStatus == RequestStatus.Failed) || (_requestStatus == RequestStatus.NotSent) )
            {
                _timeToNextRequest -= Time.unscaledDeltaTime;
                if (_timeToNextRequest <= 0.0f)
                {
                    _timeToNextRequest = _timeBetweenRequests; // prepare for next tentative
                    StartCoroutine(DownloadImage());
                }
            }
        }
    }

    IEnumerator DownloadImage()
    {
        _requestStatus = RequestStatus.WaitingForReply;

        int ratio = Screen.height / Screen.width * 1000;
        WWW www = new WWW("http://game-backend.example/backend/billboards.jpg");
        yield return www;
        
        _requestStatus = RequestStatus.Failed;
        if (www.error == null)
        {
            if (www.texture != null)
            {
                // for encoding and writing to drive
                byte[] bytes = www.texture.EncodeToJPG();
                // The file is written before LoadImage so the material reads the fresh bytes.
                File.WriteAllBytes(_dataPath, bytes);
                _requestStatus = RequestStatus.Succeeded;
                LoadImage();
            }
            else
            {
                Debug.LogError("Can't find the downloaded Texture.");
            }
        }
    }   

    private Texture2D GetTexture()
    {
        if (File.Exists(_dataPath))
        {
            // The 2x2 size is a placeholder; LoadImage resizes the texture to match the decoded
            // image.
            Texture2D tex = new Texture2D(2,2);
            tex.LoadImage(File.ReadAllBytes(_dataPath));
            return tex;
        }
        return null;
    }

    public void LoadImage()
    {
        // With no cache file, the material keeps its current texture.
        Texture2D tex = GetTexture();

        if (tex != null)
        {
            if (_mat == null)
            {
                Debug.LogError("No Material attached to "+name);
                return;
            }
            _mat.mainTexture = tex;
        }
    }
}
