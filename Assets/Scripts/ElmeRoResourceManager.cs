/*
 * Keeps a local bookshelf of cross-sell items and loads their textures. On start it copies the
 * bundled items and products XMLs from Resources into persistent storage if they are missing,
 * parses them into BookshelfItemDesc entries and marks itself ready. Unless limited to local
 * items, it then waits for a network connection and fetches the remote XMLs and textures,
 * comparing ETags stored in PlayerPrefs. Downloads land in a temp folder and are moved into the
 * persistent folder while ElmeRoResourcesLock is held, after which the in-memory list is swapped.
 * Blocking file work and XML parsing run on worker threads that coroutines poll once per frame.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// This class handles all resources in the ElmeRo Folder in Resources.
/// It lazy loads resources, and will download the remote XML and resources as needed.
/// </summary>
public class ElmeRoResourceManager : MonoBehaviour
{
    /// <summary>
    /// When true, InitCoroutine stops right after the local XMLs are parsed and never contacts the
    /// remote server.
    /// </summary>
    public bool _useLocalItemsOnly; 

    /// <summary>
    /// Assigned in Awake and returned by Instance, so it is null before any Awake has run, and the
    /// last instance to wake replaces an earlier one.
    /// </summary>
    private static ElmeRoResourceManager _instance;
    /// <summary>
    /// Set once the local XMLs have been parsed in InitCoroutine, even when that produced no items,
    /// and never cleared afterwards.
    /// </summary>
    private bool _isReady;

	public const string _sProductsUrl = "https://assets.example/global.production/utopia/products/";
    public const string _sItemsUrlBundleIdPreffix = "https://assets.example/";
    /// <summary>
    /// InitCoroutine builds the items URL as the prefix, then the bundleID from the config asset,
    /// then this suffix.
    /// </summary>
    public const string _sItemsUrlBundleIdSuffix = ".production/utopia/crosssell/items.xml";
    public const string _sResourcesPath = "ElmeRo/";
    public const string _sProductsFileName = "products.xml";
    public const string _sItemsFileName = "items.xml";
    /// <summary>
    /// GetRemoteChanges stops once retries reaches this value, so it runs at most five attempts
    /// (retries 0 to 4).
    /// </summary>
    private const int _maxRetries = 5;
    /// <summary>
    /// Downloads are written here first and reach _bookshelfDataPath only through MoveTempToLocal.
    /// </summary>
    private string _bookshelfTempDataPath = null;
    private string _bookshelfDataPath = null;
    private string _itemsUrl = null;
    /// <summary>
    /// Chooses which store's scheme, URL and isLive fields PopulateItemDescriptors reads; any value
    /// other than GooglePlay uses the amazon fields.
    /// </summary>
    private ElmeRo.AndroidStore _androidStore;
    /// <summary>
    /// Every request goes through this component one at a time: start it, poll IsDownloaderBusy
    /// each frame, then read WasDownloadError and LastETagRequested before making the next request.
    /// </summary>
    private ElmeRoResourceDownloader _downloader = null;
    /// <summary>
    /// Null until InitCoroutine runs, then replaced as a whole by MoveTempToLocal once a remote
    /// update has been moved into place.
    /// </summary>
    private List<BookshelfItemDesc> _localItems = null;
   
    
#region public methods

    private void Awake()
    {
        // Logs the persistent data path, the root of both bookshelf folders.
        Debug.LogWarning(Application.persistentDataPath);
        _instance = this;
        _isReady = false;

        // Create persistent directories
        _bookshelfDataPath = Application.persistentDataPath + "/" + "Bookshelf/";
        if (!Directory.Exists(_bookshelfDataPath))
        {
            Directory.CreateDirectory(_bookshelfDataPath);
        }

        _bookshelfTempDataPath = Application.persistentDataPath + "/" + "Bookshelf_TEMP/";
        if (!Directory.Exists(_bookshelfTempDataPath))
        {
            Directory.CreateDirectory(_bookshelfTempDataPath);
        }
    }

    private void Start()
    {
        // The downloader must be on the same GameObject; GetRemoteChanges and
        // DownloadRemoteContent use it without a null check.
        _downloader = GetComponent<ElmeRoResourceDownloader>();
        StartCoroutine(InitCoroutine());
    }

    public static ElmeRoResourceManager Instance
    {
        get
        {
            return _instance;
        }
    }

    public bool IsReady
    {
        get
        {
            return _isReady;
        }
    }

    /// <summary>
    /// Returns a copy of the list, so callers cannot change _localItems. It returns null while the
    /// manager is not ready or while the lock is held.
    /// </summary>
    public BookshelfItemDesc[] GetBookshelfItemDescriptors()
    {
        if (!_isReady || _localItems == null)
        {
            Debug.LogWarning("ElmeRoResourceManager is not ready.");
            return null;
        }

        // The lock is taken by this manager while GetRemoteChanges moves files and swaps
        // _localItems, so no descriptors are handed out during that swap.
        if (ElmeRoResourcesLock.IsLockOwnedByMonoBehavior(this))
        {
            Debug.LogError("The boookshelf resources are currently locked!");
            return null;
        }

        return _localItems.ToArray();
    }

    /// <summary>
    /// Prefers a downloaded file in the persistent folder. It checks the current locale and
    /// resolution name first, then the default-locale name. If neither exists, it loads the bundled
    /// texture from Resources with both locale and resolution fallback.
    /// </summary>
    public ElmeRoTextureRequest LoadItemTextureAsync(BookshelfItemDesc itemDesc)
    {
        string localFilePath = _bookshelfDataPath + itemDesc.product + "/" + ElmeRoHelper.GetItemTextureFileName(itemDesc.type);
        string localDefaultFilePath = _bookshelfDataPath + itemDesc.product + "/" + ElmeRoHelper.GetItemTextureFileName(itemDesc.type, ElmeRoHelper.GetCurrentResolution(), ElmeRo.Locale.DefaultLocale);
        // If either file exists, the disk request is used; ElmeRoDiskTextureRequest then tries
        // localFilePath first and localDefaultFilePath second.
        if (File.Exists(localFilePath) || File.Exists(localDefaultFilePath))
        {
            return new ElmeRoDiskTextureRequest(localFilePath, localDefaultFilePath);
        }
        else
        {
            // These Resources paths have no asset-size suffix;
            // ElmeRoTextureResourceRequestWithFallback adds one on each attempt.
            string filePath = ElmeRoResourceManager._sResourcesPath + "Products/" + itemDesc.product + "/" + ElmeRoHelper.GetFileTypePrefix(itemDesc.type) + ElmeRoHelper.GetLocaleFileSuffix(ElmeRoHelper.GetCurrentLocale());
            string defaultFilePath = ElmeRoResourceManager._sResourcesPath + "Products/" + itemDesc.product + "/" + ElmeRoHelper.GetFileTypePrefix(itemDesc.type) + ElmeRoHelper.GetLocaleFileSuffix(ElmeRo.Locale.DefaultLocale);
            return new ElmeRoTextureResourceRequestWithFallback(filePath, defaultFilePath, ElmeRoHelper.GetCurrentResolution());
        }
    }

    /// <summary>
    /// Icons follow the same disk-then-Resources order but have a single path each, with no locale
    /// or resolution fallback.
    /// </summary>
    public ElmeRoTextureRequest LoadIconTextureAsync(BookshelfItemDesc itemDesc)
    {
        string localFilePath = _bookshelfDataPath + itemDesc.product + "/" + ElmeRoHelper.GetItemTextureFileName(ElmeRo.TextureType.Icon);
        if (File.Exists(localFilePath))
        {
            return new ElmeRoDiskTextureRequest(localFilePath);
        }
        else
        {
            string filePath = ElmeRoResourceManager._sResourcesPath + "Products/" + itemDesc.product + "/" + ElmeRoHelper.GetFileTypePrefix(ElmeRo.TextureType.Icon);
            return new ElmeRoTextureResourceRequest(filePath);
        }
    }

#endregion


#region coroutines

    // First lazy loads the Resources XMLs into the data path. Then it parses them into BookshelfItemDescriptiors.
    // Then calls GetRemoteChanges() to download remote XMLs and populate item descriptors.
    private IEnumerator InitCoroutine()
    {
        // The config asset supplies the bundle ID used in _itemsUrl and the Android store used
        // when choosing product fields.
        ResourceRequest bundleIdRequest = Resources.LoadAsync<TextAsset>(ElmeRoResourceManager._sResourcesPath + "config");
        yield return bundleIdRequest;
        TeldeRex.ConfigXml configXml = new TeldeRex.ConfigXml();
        TeldeRexParser.DeserialiseXml(out configXml, ((TextAsset)bundleIdRequest.asset).bytes);
        _androidStore = configXml.androidStore;
        _itemsUrl = ElmeRoResourceManager._sItemsUrlBundleIdPreffix + configXml.bundleID + ElmeRoResourceManager._sItemsUrlBundleIdSuffix;

        // InitItems appends to the list passed in, so the list must exist before the first parse.
        _localItems = new List<BookshelfItemDesc>();
        yield return StartCoroutine(PopulateLocalXml());
        yield return StartCoroutine(InitItems(_localItems, _bookshelfDataPath + _sItemsFileName, _bookshelfDataPath + _sProductsFileName));
        // An empty list means either a parse failure or no live products. Both persistent XMLs are
        // then overwritten with the bundled copies and parsed once more.
        if (_localItems.Count == 0)
        {
            // we have incorrect XMLs in persistent data. Nuke them and recover.
            yield return StartCoroutine(ForceDefaultXmls());
            // The list is still empty here, so this second parse does not duplicate entries.
            yield return StartCoroutine(InitItems(_localItems, _bookshelfDataPath + _sItemsFileName, _bookshelfDataPath + _sProductsFileName));
            if (_localItems.Count == 0)
            {
                // There are no valid items in our default XML!
                Debug.LogError("Configuration error in default bookshelf!");
            }
        }
        // Ready is set even if the list is empty; GetBookshelfItemDescriptors then returns an
        // empty array rather than null.
        _isReady = true;

        if (_useLocalItemsOnly)
        {
            yield break;
        }

        // Checks reachability every 30 seconds and stays suspended while the device is offline.
        while (Application.internetReachability == NetworkReachability.NotReachable)
        {
            yield return new WaitForSeconds(30.0f);
        }

        Debug.Log("Getting remote items.");
        // Starts with a retry count of 0.
        yield return StartCoroutine(GetRemoteChanges(0));
    }

    /// <summary>
    /// Parses the items XML and then the products XML, each on its own worker thread, yielding
    /// every frame until that thread ends. The lambdas write into the captured local variables
    /// through out.
    /// </summary>
    private IEnumerator InitItems(List<BookshelfItemDesc> itemsDesc, string itemsXmlPath, string productsXmlPath)
    {
        TeldeRex.ItemsXml itemXmlDesc = new TeldeRex.ItemsXml();
        TeldeRex.ProductsXml productXmlDesc = new TeldeRex.ProductsXml();

        Thread deserialiseItemsXml = new Thread(() => TeldeRexParser.DeserialiseXml(out itemXmlDesc, itemsXmlPath));
        deserialiseItemsXml.Start();
        while (deserialiseItemsXml.IsAlive)
        {
            yield return null;
        }

        Thread deserialiseProductsXml = new Thread(() => TeldeRexParser.DeserialiseXml(out productXmlDesc, productsXmlPath));
        deserialiseProductsXml.Start();
        while (deserialiseProductsXml.IsAlive)
        {
            yield return null;
        }

        // If either array is null the list is left unchanged; callers detect this through Count
        // staying at zero.
        if (itemXmlDesc.items == null || productXmlDesc.products == null)
        {
            yield break;
        }
        PopulateItemDescriptors(itemsDesc, itemXmlDesc, productXmlDesc);
    }

    /// <summary>
    /// Fetches each XML into the temp folder only when its ETag differs from the stored one, then
    /// parses the newest copy of each. It downloads item textures and icons, moves everything into
    /// place while holding the lock, and finally stores the XML ETags.
    /// </summary>
    private IEnumerator GetRemoteChanges(int retries)
    {
        // limit the number of retries done in case we have persistent connection problems
        if (retries >= ElmeRoResourceManager._maxRetries)
        {
            Debug.LogWarning("Reached download retry limit, using local bookshelf items.");
            yield break;
        }
        // Incremented before being passed on, so the first call with 0 gives attempt numbers 1 to
        // 5.
        retries++;

        // An empty stored ETag, as left by PopulateLocalXml or ForceDefaultXmls, differs from any
        // non-empty remote ETag, so the file gets downloaded.
        string oldItemsETag = PlayerPrefs.GetString("bookshelf.items_xml", string.Empty);
        yield return StartCoroutine(DownloadIfETagIsNewer(_itemsUrl, _bookshelfTempDataPath + _sItemsFileName, oldItemsETag));
        // Read right after the call, because the next request overwrites LastETagRequested.
        string remoteItemsETag = _downloader.LastETagRequested;
        if (_downloader.WasDownloadError)
        {
            // Starts a fresh attempt with the incremented count and ends this one, so a failed
            // products fetch also repeats the items check.
            StartCoroutine(GetRemoteChanges(retries));
            yield break;
        }

        string oldProductsETag = PlayerPrefs.GetString("bookshelf.products_xml", string.Empty);
        yield return StartCoroutine(DownloadIfETagIsNewer(ElmeRoResourceManager._sProductsUrl + _sProductsFileName, _bookshelfTempDataPath + _sProductsFileName, oldProductsETag));
        string remoteProductsETag = _downloader.LastETagRequested;
        if (_downloader.WasDownloadError)
        {
            StartCoroutine(GetRemoteChanges(retries));
            yield break;
        }

        // parse xmls into BookshelfItemDescriptors
        string itemsXmlPath; 
        // A temp copy exists when DownloadIfETagIsNewer downloaded a newer file; otherwise the
        // persistent copy is used.
        if (File.Exists(_bookshelfTempDataPath + _sItemsFileName))
        {
            itemsXmlPath = _bookshelfTempDataPath + _sItemsFileName;
        }
        else
        {
            // the local items.xml is already up to date
            itemsXmlPath = _bookshelfDataPath + _sItemsFileName;
        }

        string productsXmlPath; 
        if (File.Exists(_bookshelfTempDataPath + _sProductsFileName))
        {
            productsXmlPath = _bookshelfTempDataPath + _sProductsFileName;
        }
        else
        {
            productsXmlPath = _bookshelfDataPath + _sProductsFileName;
        }

        // Parsed into a separate list so _localItems stays in use until MoveTempToLocal swaps it.
        List<BookshelfItemDesc> remoteItems = new List<BookshelfItemDesc>();
        yield return StartCoroutine(InitItems(remoteItems, itemsXmlPath, productsXmlPath));
        // On an empty result nothing is moved and no XML ETags are saved, so the next run compares
        // against the old ETags again.
        if (remoteItems.Count == 0)
        {
            Debug.LogError("Remote items xml has no valid products!");
            yield break;
        }

        // download remote content
        List<ETagPair> remoteETags = new List<ETagPair>();
        for (int i = 0; i < remoteItems.Count; ++i)
        {
            remoteETags.Add(new ETagPair(string.Empty, string.Empty));
        }
        yield return StartCoroutine(DownloadRemoteContent(remoteItems, remoteETags));
        Debug.Log("New bookshelf items finished downloading.");

        // Polls every frame until the lock is granted, so the file moves and the list swap happen
        // only while this manager owns the lock.
        while (!ElmeRoResourcesLock.RequestLock(this))
        {
            yield return null;
        }

        yield return StartCoroutine(MoveTempToLocal(remoteItems, remoteETags));

        // XML ETags are stored only after the move succeeds and only if they are non-empty, so a
        // blank response never overwrites a stored value.
        if (!string.IsNullOrEmpty(remoteItemsETag))
        {
            PlayerPrefs.SetString("bookshelf.items_xml", remoteItemsETag);
        }
        if (!string.IsNullOrEmpty(remoteProductsETag))
        {
            PlayerPrefs.SetString("bookshelf.products_xml", remoteProductsETag);
        }

        ElmeRoResourcesLock.ReleaseLock(this);
    }

    /// <summary>
    /// For each item, this requests the ETag of the current-locale texture, retries with the
    /// default-locale name on error, and skips the item if both fail. The texture is downloaded to
    /// the temp folder when its ETag differs from the stored one or the persistent file is missing.
    /// The icon goes through the same steps. The ETags are then recorded at index i.
    /// </summary>
    private IEnumerator DownloadRemoteContent(List<BookshelfItemDesc> remoteItems, List<ETagPair> remoteETags)
    {
        for (int i = 0; i < remoteItems.Count; ++i)
        {
            string itemFileName = ElmeRoHelper.GetItemTextureFileName(remoteItems[i].type);
            string itemUrl = ElmeRoResourceManager._sProductsUrl + remoteItems[i].product + "/" + itemFileName;
            string localDir = _bookshelfDataPath + remoteItems[i].product + "/";
            string localTempDir = _bookshelfTempDataPath + remoteItems[i].product + "/";

            _downloader.RequestETag(itemUrl);
            while (_downloader.IsDownloaderBusy)
            {
                yield return null;
            }

            #region download item if e_tag has changed
            if (_downloader.WasDownloadError)
            {
                Debug.LogWarning("Texture not found for locale \"" + ElmeRoHelper.GetCurrentLocale() + "\", using default locale");
                // From here on, the default-locale name is used for the existence check and for
                // the download destination, so MoveTempToLocal's default-name move picks it up.
                itemFileName = ElmeRoHelper.GetItemTextureFileName(remoteItems[i].type, ElmeRoHelper.GetCurrentResolution(), ElmeRo.Locale.DefaultLocale);
                itemUrl = ElmeRoResourceManager._sProductsUrl + remoteItems[i].product + "/" + itemFileName;

                _downloader.RequestETag(itemUrl);
                while (_downloader.IsDownloaderBusy)
                {
                    yield return null;
                }

                if (_downloader.WasDownloadError)
                {
                    Debug.LogError("ETag error for " + remoteItems[i].product + " " + remoteItems[i].product + ", skipping.");
                    // Skipping here also skips the icon and leaves remoteETags[i] empty.
                    continue;
                }
            }

            string localItemETag = PlayerPrefs.GetString("bookshelf." + remoteItems[i].product + "." + remoteItems[i].type + ".etag", string.Empty);
            string remoteItemETag = _downloader.LastETagRequested;
            // A missing persistent file forces a download even when the ETags match, for example
            // after ElmeRoDiskTextureRequest deleted a placeholder image.
            bool textureNotFound = !File.Exists(localDir + itemFileName);
            if (remoteItemETag != localItemETag || textureNotFound)
            {
                if (!Directory.Exists(localTempDir))
                {
                    Directory.CreateDirectory(localTempDir);
                }
                _downloader.StartDownload(itemUrl, localTempDir + itemFileName);
                while (_downloader.IsDownloaderBusy)
                {
                    yield return null;
                }

                if (_downloader.WasDownloadError)
                {
                    Debug.LogError("error downloading " + remoteItems[i].product + " " + remoteItems[i].product + ", skipping.");
                    // A failed texture download also skips the icon check for this item.
                    continue;
                }

                Debug.Log(remoteItems[i].product + " " + remoteItems[i].type.ToString() + " downloaded.");
            }
            else
            {
                Debug.Log("Skipping " + remoteItems[i].product + " " + remoteItems[i].type.ToString() + ", already up to date.");
            }
            #endregion

            #region download icon if e_tag has changed
            string iconFileName = ElmeRoHelper.GetItemTextureFileName(ElmeRo.TextureType.Icon);
            string iconUrl = ElmeRoResourceManager._sProductsUrl + remoteItems[i].product + "/" + iconFileName;
            // The icon goes into the same temp product folder as the texture; MoveTempToLocal
            // moves it only if it exists.
            string iconDst = localTempDir + iconFileName;

            _downloader.RequestETag(iconUrl);
            while (_downloader.IsDownloaderBusy)
            {
                yield return null;
            }

            if (_downloader.WasDownloadError)
            {
                Debug.LogError("Could not download icon for item " + remoteItems[i].product);
                continue;
            }

            string localIconETag = PlayerPrefs.GetString("bookshelf." + remoteItems[i].product + ".icon.etag", string.Empty);
            string remoteIconETag = _downloader.LastETagRequested;
            // Reuses the flag for the icon's persistent file.
            textureNotFound = !File.Exists(localDir + iconFileName);
            if (localIconETag != remoteIconETag || textureNotFound)
            {
                if (!Directory.Exists(localTempDir))
                {
                    Directory.CreateDirectory(localTempDir);
                }
                _downloader.StartDownload(iconUrl, iconDst);
                while (_downloader.IsDownloaderBusy)
                {
                    yield return null;
                }

                if (_downloader.WasDownloadError)
                {
                    Debug.LogError("Could not download icon for item " + remoteItems[i].product);
                    continue;
                }

                Debug.Log(remoteItems[i].product + " icon downloaded.");
            }
            else
            {
                Debug.Log("Skipping " + remoteItems[i].product + " icon, already up to date.");
            }
            
            // An empty remote ETag falls back to the stored one. For example, remote "" and stored
            // "abc" gives "abc", so the stored value is not erased.
            string itemETag = (string.IsNullOrEmpty(remoteItemETag)) ? localItemETag : remoteItemETag;
            string iconETag = (string.IsNullOrEmpty(remoteIconETag)) ? localIconETag : remoteIconETag;
            remoteETags[i] = new ETagPair(itemETag, iconETag);
            #endregion
        }
    }

    /// <summary>
    /// Runs while holding the lock. For each item it moves the texture and the icon from the temp
    /// folder to the persistent folder and writes their ETags. It then moves any downloaded XMLs,
    /// swaps _localItems and deletes the temp product folders.
    /// </summary>
    private IEnumerator MoveTempToLocal(List<BookshelfItemDesc> remoteItems, List<ETagPair> remoteETags)
    {
        for (int i = 0; i < remoteItems.Count; ++i)
        {
            string dstDir = _bookshelfDataPath + remoteItems[i].product + "/";
            string srcDir = _bookshelfTempDataPath + remoteItems[i].product + "/";
            string itemETag = "bookshelf." + remoteItems[i].product + "." + remoteItems[i].type + ".etag";
            string iconETag = "bookshelf." + remoteItems[i].product + ".icon.etag";

            string itemFileName = ElmeRoHelper.GetItemTextureFileName(remoteItems[i].type);
            string defaultItemFileName = ElmeRoHelper.GetItemTextureFileName(remoteItems[i].type, ElmeRoHelper.GetCurrentResolution(), ElmeRo.Locale.DefaultLocale);
            string iconFileName = ElmeRoHelper.GetItemTextureFileName(ElmeRo.TextureType.Icon);
            string itemDst = dstDir + itemFileName;
            string iconDst = dstDir + iconFileName;

            // Both the current-locale and the default-locale file names are passed, since
            // DownloadRemoteContent may have saved the texture under either one.
            yield return StartCoroutine(MoveCoroutine(itemFileName, defaultItemFileName, srcDir, itemDst, dstDir));
            yield return StartCoroutine(MoveIfExistsCoroutine(srcDir + iconFileName, iconDst, dstDir));

            // These keys are the ones DownloadRemoteContent compares against on the next run.
            PlayerPrefs.SetString(itemETag, remoteETags[i].itemETag);
            PlayerPrefs.SetString(iconETag, remoteETags[i].iconETag);
        }
        // Each XML is moved only if it was downloaded in this run; otherwise the persistent copy
        // is already the one that was parsed.
        yield return StartCoroutine(MoveIfExistsCoroutine(_bookshelfTempDataPath + _sItemsFileName, _bookshelfDataPath + _sItemsFileName, _bookshelfDataPath));
        yield return StartCoroutine(MoveIfExistsCoroutine(_bookshelfTempDataPath + _sProductsFileName, _bookshelfDataPath + _sProductsFileName, _bookshelfDataPath));

        // The swap happens after the XMLs are in place, so the list matches the files it was
        // parsed from.
        _localItems = remoteItems;
        for (int i = 0; i < remoteItems.Count; ++i)
        {
            string tempDir = _bookshelfTempDataPath + remoteItems[i].product + "/";
            // Only per-product temp folders are deleted; the temp XMLs were already moved out
            // above.
            yield return StartCoroutine(DeleteDirCoroutine(tempDir));
        }
        remoteItems = null;
        Debug.Log("Bookshelf updated!");
    }

    /// <summary>
    /// Copies each bundled XML only when the persistent copy is missing, and clears its stored ETag
    /// so the next remote check treats the server copy as newer.
    /// </summary>
    private IEnumerator PopulateLocalXml()
    {
        if (!File.Exists(_bookshelfDataPath + _sItemsFileName))
        {
            yield return StartCoroutine(WriteResourceTextAssetToDisk(ElmeRoResourceManager._sResourcesPath + "items", _bookshelfDataPath + _sItemsFileName));
            PlayerPrefs.SetString("bookshelf.items_xml", string.Empty);
        }

        if (!File.Exists(_bookshelfDataPath + _sProductsFileName))
        {
            yield return StartCoroutine(WriteResourceTextAssetToDisk(ElmeRoResourceManager._sResourcesPath + "products", _bookshelfDataPath + _sProductsFileName));
            PlayerPrefs.SetString("bookshelf.products_xml", string.Empty);
        }
    }

    /// <summary>
    /// Deletes both persistent XMLs, writes the bundled copies and clears both stored ETags,
    /// whatever state the files were in.
    /// </summary>
    private IEnumerator ForceDefaultXmls()
    {
        if (File.Exists(_bookshelfDataPath + _sItemsFileName))
        {
            File.Delete(_bookshelfDataPath + _sItemsFileName);
        }
        if (File.Exists(_bookshelfDataPath + _sProductsFileName))
        {
            File.Delete(_bookshelfDataPath + _sProductsFileName);
        }

        yield return StartCoroutine(WriteResourceTextAssetToDisk(ElmeRoResourceManager._sResourcesPath + "items", _bookshelfDataPath + _sItemsFileName));
        yield return StartCoroutine(WriteResourceTextAssetToDisk(ElmeRoResourceManager._sResourcesPath + "products", _bookshelfDataPath + _sProductsFileName));
        PlayerPrefs.SetString("bookshelf.items_xml", string.Empty);
        PlayerPrefs.SetString("bookshelf.products_xml", string.Empty);
    }

    /// <summary>
    /// Loads the TextAsset from Resources and reads its bytes on the main thread, then writes them
    /// to disk on a worker thread polled each frame.
    /// </summary>
    private static IEnumerator WriteResourceTextAssetToDisk(string resourceName, string xmlFilePath)
    {
        ResourceRequest assetRequest = Resources.LoadAsync<TextAsset>(resourceName);
        yield return assetRequest;

        TextAsset asset = (TextAsset)assetRequest.asset;
        // The bytes are read here because Unity object APIs may only be used from the main thread;
        // the worker thread receives only the byte array.
        byte[] assetBytes = asset.bytes;

        Thread writerThread = null;
        try
        {
            writerThread = new Thread(() => File.WriteAllBytes(xmlFilePath, assetBytes));
            writerThread.Start();
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }

        // If creating or starting the thread threw, the exception was logged and nothing was
        // written.
        if (writerThread == null)
        {
            yield break;
        }

        while (writerThread.IsAlive)
        {
            yield return null;
        }
    }
    #endregion
    
    #region helpers
    /// <summary>
    /// Asks for the ETag first and downloads the full file to dst only when that request succeeded
    /// and the ETag differs from oldETag. Callers read the downloader's state once this finishes.
    /// </summary>
    private IEnumerator DownloadIfETagIsNewer(string url, string dst, string oldETag)
    {
        _downloader.RequestETag(url);
        while (_downloader.IsDownloaderBusy)
        {
            yield return null;
        }

        if (_downloader.WasDownloadError || _downloader.LastETagRequested == oldETag)
        {
            yield break;
        }

        _downloader.StartDownload(url, dst);
        while (_downloader.IsDownloaderBusy)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Calls ElmeRoHelper.MoveFile with both candidate names, srcDir and dstDir on a worker thread,
    /// and polls each frame until it ends.
    /// </summary>
    private static IEnumerator MoveCoroutine(string srcFile, string srcDefaultFile, string srcDir, string dst, string dstDir)
    {
        Thread moveThread = new Thread(() => ElmeRoHelper.MoveFile(srcFile, srcDefaultFile, srcDir, dstDir));
        moveThread.Start();
        while (moveThread.IsAlive)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Same polling pattern for a single file name.
    /// </summary>
    private static IEnumerator MoveCoroutine(string srcFile, string srcDir, string dst, string dstDir)
    {
        Thread moveThread = new Thread(() => ElmeRoHelper.MoveFile(srcFile, srcDir, dstDir));
        moveThread.Start();
        while (moveThread.IsAlive)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Moves src to dst through ElmeRoHelper.MoveFileIfExists on a worker thread, so a missing src
    /// is allowed.
    /// </summary>
    private static IEnumerator MoveIfExistsCoroutine(string src, string dst, string dstDir)
    {
        Thread moveThread = new Thread(() => ElmeRoHelper.MoveFileIfExists(src, dst, dstDir));
        moveThread.Start();
        while (moveThread.IsAlive)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Deletes a directory through ElmeRoHelper.DeleteDir on a worker thread, polling each frame.
    /// </summary>
    private static IEnumerator DeleteDirCoroutine(string dir)
    {
        Thread deleteThread = new Thread(() => ElmeRoHelper.DeleteDir(dir));
        deleteThread.Start();
        while (deleteThread.IsAlive)
        {
            yield return null;
        }
    }

    /// <summary>
    /// First builds a map from name to store scheme and URL for products that are live in the
    /// configured store. It then adds one descriptor per item whose Product is in that map, in
    /// items.xml order.
    /// </summary>
    private void PopulateItemDescriptors(List<BookshelfItemDesc> itemsDesc, TeldeRex.ItemsXml itemXmlDesc, TeldeRex.ProductsXml productXmlDesc)
    {
        Dictionary<string, ProductAttributes> availableProducts = new Dictionary<string, ProductAttributes>();
        for (int i = 0; i < productXmlDesc.products.Length; ++i)
        {
            // Products with empty names are ignored and never become available.
            if (string.IsNullOrEmpty(productXmlDesc.products[i].name))
            {
                continue;
            }

            ProductAttributes product = new ProductAttributes();
            bool isLive = false;
            if (_androidStore == ElmeRo.AndroidStore.GooglePlay)
            {
                product.urlScheme = productXmlDesc.products[i].schemes.googlePlay.scheme;
                product.storeUrl = productXmlDesc.products[i].storeUrls.googlePlay.url;
                isLive = productXmlDesc.products[i].storeUrls.googlePlay.isLive;
            }
            else
            {
                product.urlScheme = productXmlDesc.products[i].schemes.amazon.scheme;
                product.storeUrl = productXmlDesc.products[i].storeUrls.amazon.url;
                isLive = productXmlDesc.products[i].storeUrls.amazon.isLive;
            }
            
            if (isLive)
            {
                // Dictionary.Add throws on a duplicate key, so each live product name must appear
                // only once in products.xml.
                availableProducts.Add(productXmlDesc.products[i].name, product);
            }
        }

        for (int i = 0; i < itemXmlDesc.items.Length; ++i)
        {
            // Items for unknown or non-live products are dropped. If no item matches, the list
            // stays empty, which InitCoroutine treats as a bad XML.
            if (!availableProducts.ContainsKey(itemXmlDesc.items[i].Product))
            {
                continue;
            }

            itemsDesc.Add(new BookshelfItemDesc(itemXmlDesc.items[i].Product, 
                availableProducts[itemXmlDesc.items[i].Product].storeUrl, 
                availableProducts[itemXmlDesc.items[i].Product].urlScheme, 
                itemXmlDesc.items[i].type, itemXmlDesc.items[i].promo));
        }
    }
    
    /// <summary>
    /// Holds an item's texture and icon ETags from DownloadRemoteContent until MoveTempToLocal
    /// stores them.
    /// </summary>
    private struct ETagPair
    {
        public string itemETag;
        public string iconETag;

        public ETagPair(string itemETag, string iconETag)
        {
            this.itemETag = itemETag;
            this.iconETag = iconETag;
        }
    }

    /// <summary>
    /// The store-specific values copied into each BookshelfItemDesc.
    /// </summary>
    private struct ProductAttributes
    {
        public string urlScheme;
        public string storeUrl;
    }

    #endregion
}

/// <summary>
/// Callers poll IsDone until it returns true, then call GetTexture. A null texture at that point
/// means nothing could be loaded. Calling GetTexture earlier logs an error and returns null.
/// </summary>
public abstract class ElmeRoTextureRequest
{
    public abstract bool IsDone { get; }

    public Texture2D GetTexture()
    {
        if (IsDone)
        {
            return _texture;
        }

        Debug.LogError("Operation not complete!");
        return null;
    }

    protected Texture2D _texture;
}

/// <summary>
/// Tries the desired size first, then steps down x4 to x2 to x1 after each failed load, with a
/// locale fallback at each size when a default path was given. For example, desired x4 with both
/// paths missing tries x4, then x2, then x1, and then reports done with a null texture. Any other
/// starting size gives up after its first failure.
/// </summary>
public class ElmeRoTextureResourceRequestWithFallback : ElmeRoTextureRequest
{
    /// <summary>
    /// Every step of the fallback happens inside this getter, so the request only makes progress
    /// while it is being polled.
    /// </summary>
    public override bool IsDone
    {
        get
        {
            if (_texture != null)
            {
                return true;
            }

            if (_currentRequest.IsDone)
            {
                Texture2D texture = _currentRequest.GetTexture();
                if (texture != null)
                {
                    _texture = texture;
                    return true;
                }

                // Update to lower resolution
                if (_currentAssetSize == ElmeRo.AssetSize.x4)
                {
                    _currentAssetSize = ElmeRo.AssetSize.x2;
                }
                else if (_currentAssetSize == ElmeRo.AssetSize.x2)
                {
                    _currentAssetSize = ElmeRo.AssetSize.x1;
                }
                else
                {
                    // Can't find asset in any resolution, give up.
                    return true;
                }

                // New request with lower resolution
                if (_shouldRequestDefaultOnFail)
                {
                    _currentRequest = new ElmeRoTextureResourceRequest(_filePath + ElmeRoHelper.GetAssetSizeFileSuffix(_currentAssetSize),
                                                                            _defaultFilePath + ElmeRoHelper.GetAssetSizeFileSuffix(_currentAssetSize));
                }
                else
                {
                    _currentRequest = new ElmeRoTextureResourceRequest(_filePath + ElmeRoHelper.GetAssetSizeFileSuffix(_currentAssetSize));
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Without a default path, each size tries only resourcePath.
    /// </summary>
    public ElmeRoTextureResourceRequestWithFallback(string resourcePath, ElmeRo.AssetSize desiredSize)
    {
        _currentAssetSize = desiredSize;
        _shouldRequestDefaultOnFail = false;
        _filePath = resourcePath;

        _currentRequest = new ElmeRoTextureResourceRequest(resourcePath + ElmeRoHelper.GetAssetSizeFileSuffix(desiredSize));
    }

    public ElmeRoTextureResourceRequestWithFallback(string resourcePath, string defaultResourcePath, ElmeRo.AssetSize desiredSize)
    {
        _currentAssetSize = desiredSize;
        _shouldRequestDefaultOnFail = true;
        _filePath = resourcePath;
        _defaultFilePath = defaultResourcePath;

        _currentRequest = new ElmeRoTextureResourceRequest(resourcePath + ElmeRoHelper.GetAssetSizeFileSuffix(desiredSize),
                                                                 defaultResourcePath + ElmeRoHelper.GetAssetSizeFileSuffix(desiredSize));
    }

    /// <summary>
    /// Replaced with a new request each time the size steps down.
    /// </summary>
    private ElmeRoTextureResourceRequest _currentRequest;
    private string _filePath;
    private string _defaultFilePath;
    private ElmeRo.AssetSize _currentAssetSize;
    private bool _shouldRequestDefaultOnFail;
}

/// <summary>
/// Wraps Resources.LoadAsync. When a default path is given, a failed first load starts one more
/// load from that path before the request reports done.
/// </summary>
public class ElmeRoTextureResourceRequest : ElmeRoTextureRequest
{
    public override bool IsDone
    {
        get
        {
            if (_texture != null)
            {
                return true;
            }

            if (_resourceRequest.isDone)
            {
                // A missing asset yields null here, which is what triggers the default-path
                // attempt.
                _texture = (Texture2D)_resourceRequest.asset;

                if (_texture == null && _shouldRequestDefaultOnFail)
                {
                    // Cleared first, so the default path is tried at most once.
                    _shouldRequestDefaultOnFail = false;
                    _resourceRequest = Resources.LoadAsync<Texture2D>(_defaultResourcePath);
                    return false;
                }

                return true;
            }

            return false;
        }
    }

    public ElmeRoTextureResourceRequest(string resourcePath)
    {
        _shouldRequestDefaultOnFail = false;
        _resourceRequest = Resources.LoadAsync<Texture2D>(resourcePath);
    }

    public ElmeRoTextureResourceRequest(string resourcePath, string defaultResourcePath)
    {
        _shouldRequestDefaultOnFail = true;
        _defaultResourcePath = defaultResourcePath;

        _resourceRequest = Resources.LoadAsync<Texture2D>(resourcePath);
    }


    private ResourceRequest _resourceRequest;
    private string _defaultResourcePath;
    private bool _shouldRequestDefaultOnFail;
}

/// <summary>
/// Reads the file bytes on a worker thread and decodes them into a Texture2D on the main thread
/// inside IsDone.
/// </summary>
public class ElmeRoDiskTextureRequest : ElmeRoTextureRequest
{
    public override bool IsDone
    {
        get
        {
            if (_texture != null)
            {
                return true;
            }

            if (_isLoadFileComplete)
            {
                if (_texture == null && _textureBytes != null)
                {
                    // The 2x2 size is a starting value that LoadImage replaces with the image's
                    // own dimensions; the last argument makes the texture linear.
                    _texture = new Texture2D(2, 2, TextureFormat.RGBA32, false, true);
                    if (!_texture.LoadImage(_textureBytes))
                    {
                        _texture = null;
                    }

                    if (_texture != null)
                    {
                        // check if this is one of those damn 8x8 placeholder images
                        const int placeholderWidth = 8;
                        const int placeholderHeight = 8;
                        // A decoded size of 8x8, 2x2 or 0x0 is treated as a placeholder. The
                        // texture is dropped and the file deleted, so the next
                        // DownloadRemoteContent finds it missing and downloads it again.
                        if ((_texture.width == placeholderWidth && _texture.height == placeholderHeight) || 
                            (_texture.width == 2 && _texture.height == 2) ||
                            (_texture.width == 0 && _texture.height == 0))
                        {
                            _texture = null;
                            DeleteTexture();
                        }
                    }
                }

                // Reports done even when no file was read or decoding failed, leaving _texture
                // null.
                return true;
            }

            return false;
        }
    }

    public ElmeRoDiskTextureRequest(string filePath)
    {
        _isLoadFileComplete = false;
        Thread loadThread = new Thread(() => LoadTextureFromDisk(filePath));
        loadThread.Start();
    }

    public ElmeRoDiskTextureRequest(string filePath, string defaultFilePath)
    {
        _isLoadFileComplete = false;
        Thread loadThread = new Thread(() => LoadTextureFromDisk(filePath, defaultFilePath));
        loadThread.Start();
    }

    private byte[] _textureBytes;
    /// <summary>
    /// Records which of the two paths was actually read, so DeleteTexture removes that file.
    /// </summary>
    private string _filePath;
    /// <summary>
    /// Volatile so the main thread sees the flag the worker sets; the loaders set it after
    /// assigning the bytes.
    /// </summary>
    private volatile bool _isLoadFileComplete;

    private void LoadTextureFromDisk(string filePath)
    {
        try
        {
            if (File.Exists(filePath))
            {
                _textureBytes = File.ReadAllBytes(filePath);
                _filePath = filePath;
            }
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }

        _isLoadFileComplete = true;
    }

    /// <summary>
    /// Tries the current path first and the default path second, and reads at most one of them.
    /// </summary>
    private void LoadTextureFromDisk(string filePath, string defaultFilePath)
    {
        try
        {
            if (File.Exists(filePath))
            {
                _textureBytes = File.ReadAllBytes(filePath);
                _filePath = filePath;
            }
            else if (File.Exists(defaultFilePath))
            {
                _textureBytes = File.ReadAllBytes(defaultFilePath);
                _filePath = defaultFilePath;
            }
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }

        _isLoadFileComplete = true;
    }

    /// <summary>
    /// Removes the file that produced a placeholder texture; errors are logged and not thrown.
    /// </summary>
    private void DeleteTexture()
    {
        try
        {
            if (File.Exists(_filePath))
                File.Delete(_filePath);
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
    }
}
