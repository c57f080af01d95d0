/*
 * Downloads one asset bundle, located by a patch's download URL and version, and serves assets
 * from it. Only an asynchronous load starts the download. LoadAsync runs a coroutine that calls
 * GetBundleAsync, which creates one shared handle and starts LoadBundleAsyncRoutine. Later async
 * loads wait on that same handle. Synchronous Load calls only read the bundle that download
 * produced, so before it finishes they log an error and return null. Each load adds a claim to a
 * counter and removes it when it ends.
 */
using System.Collections;
using System.Collections.Generic;
using SkyVu.SkyVuEngine.Core;
using UnityEngine;

public class AssetBundleManager
{
  private const string COMPATIBLE_STRING = "compatible";

  private SkyVuPatch _patch;

  private AssetBundle _bundle;
  private DefaultResourceHandle<AssetBundle> _bundleHandle;
  private WWW _www;
  private bool _activeDispose;
  /// <summary>
  /// Number of loads in progress, the bundle download included; the async routines release their
  /// claim on both the success and the failed-download path.
  /// </summary>
  private int _bundleClaims = 0;

  public AssetBundleManager(SkyVuPatch patch)
  {
    _patch = patch;
    IsDone = false;
  }

  public bool HasBundle
  {
    get { return _bundle != null; }
  }

  public bool IsDone
  { get; private set; }

  /// <summary>
  /// Progress and Error read the download request, giving 0 and null until a download has been
  /// started.
  /// </summary>
  public float Progress
  {
    get
    {
      if (_www != null)
        return _www.progress;

      return 0.0f;
    }
  }

  public string Error
  {
    get
    {
      if (_www != null)
        return _www.error;

      return null;
    }
  }

  /// <summary>
  /// Never starts a download; it only copies the bundle out of the shared handle once that handle
  /// is done, caching it in _bundle. If Load is called before any LoadAsync, there is no handle
  /// yet, so it logs an error and returns null. While the handle is still downloading it returns
  /// null without logging.
  /// </summary>
  private AssetBundle GetBundle()
  {
    if (_bundle == null)
    {
      if (_bundleHandle != null)
      {
        if (_bundleHandle.isDone)
          _bundle = _bundleHandle.Resource;
      }
      else
      {
        Debug.LogError("bundle and bundleHandle is null!");
      }
    }

    return _bundle;
  }

  /// <summary>
  /// The handle is created on the first call only, so concurrent async loads all wait on one
  /// download. When a bundle is already held, the handle is filled and marked done at once.
  /// </summary>
  private DefaultResourceHandle<AssetBundle> GetBundleAsync()
  {
    if (_bundleHandle == null)
    {
      _bundleHandle = new DefaultResourceHandle<AssetBundle>();

      if (_bundle == null)
      {
        _bundleHandle = new DefaultResourceHandle<AssetBundle>();

        SkyVuResources.Instance.RunResourceCoroutine(LoadBundleAsyncRoutine());
      }
      else
      {
        _bundleHandle.Resource = _bundle;
        _bundleHandle.isDone = true;
      }
    }

    return _bundleHandle;
  }

  private IEnumerator LoadBundleAsyncRoutine()
  {
    _bundleClaims++;

    // The patch version is the cache version, so a bundle already cached under that version is
    // read from Unity's cache instead of downloaded again. _www keeps the request for Progress and
    // Error.
    WWW www = _www = WWW.LoadFromCacheOrDownload(_patch.DownloadURL, _patch.Version);

    yield return www;

    // A failed download gives a null assetBundle, but the handle is still marked done, so waiting
    // loads stop polling and take their null path.
    _bundleHandle.Resource = _bundle = www.assetBundle;
    _bundleHandle.isDone = true;
    IsDone = true;

    _bundleClaims--;

    www.Dispose();
  }

  public bool ActiveDispose
  {
    get { return _activeDispose; }
    set { _activeDispose = value; }
  }

  private void AddBundleClaim()
  {
    _bundleClaims++;
  }

  private void ReleaseBundleClaim()
  {
    _bundleClaims--;
  }

  /// <summary>
  /// The three Load overloads differ only in lookup: by name, by name and type, or by name and T.
  /// The last uses an as-cast, so it returns null when the loaded object is not a T.
  /// </summary>
  public UnityEngine.Object Load(string name)
  {
    AddBundleClaim();

    AssetBundle bundle = GetBundle();
    UnityEngine.Object ret = null;

    if (bundle != null)
    {
      ret = bundle.LoadAsset(name);
    }
    else
    {
      Debug.LogError("Failed to load bundle asset: " + name);
    }

    ReleaseBundleClaim();

    return ret;
  }

  public UnityEngine.Object Load(string name, System.Type type)
  {
    AddBundleClaim();

    AssetBundle bundle = GetBundle();
    UnityEngine.Object ret = null;

    if (bundle != null)
    {
      ret = bundle.LoadAsset(name, type);
    }
    else
    {
      Debug.LogError("Failed to load bundle asset: " + name);
    }

    ReleaseBundleClaim();

    return ret;
  }

  public T Load<T>(string name) where T : UnityEngine.Object
  {
    AddBundleClaim();

    AssetBundle bundle = GetBundle();
    T ret = default(T);

    if (bundle != null)
    {
      ret = bundle.LoadAsset(name, typeof(T)) as T;
    }
    else
    {
      Debug.LogError("Failed to load bundle asset: " + name);
    }

    ReleaseBundleClaim();

    return ret;
  }

  public ResourceHandle<UnityEngine.Object> LoadAsync(string name, System.Type type)
  {
    // The claim taken here belongs to the coroutine, which releases it once the asset request
    // finishes or the download fails.
    AddBundleClaim();

    BundleResourceHandle<UnityEngine.Object> ret = new BundleResourceHandle<UnityEngine.Object>();

    SkyVuResources.Instance.RunResourceCoroutine(this.LoadAsyncRoutine(name, type, ret));

    // The handle is returned before its Request is set; the coroutine assigns one only after the
    // bundle download is done.
    return ret;
  }

  public ResourceHandle<T> LoadAsync<T>(string name) where T : UnityEngine.Object
  {
    AddBundleClaim();

    BundleResourceHandle<T> ret = new BundleResourceHandle<T>();

    SkyVuResources.Instance.RunResourceCoroutine(this.LoadAsyncRoutine<T>(name, ret));

    return ret;
  }

  private IEnumerator LoadAsyncRoutine(string name, System.Type type, BundleResourceHandle<UnityEngine.Object> handle)
  {
    DefaultResourceHandle<AssetBundle> bundleHandle = GetBundleAsync();

    while (!bundleHandle.isDone)
    {
      yield return new WaitForSeconds(0.05f);
    }

    // A failed download leaves Resource null: nothing is requested and the claim is released.
    if (bundleHandle.Resource == null)
    {
      ReleaseBundleClaim();
      yield break;
    }

    handle.Request = bundleHandle.Resource.LoadAssetAsync(name, type);

    // Polls the result handle every 0.1 seconds; the generic routine instead yields on the request
    // itself.
    while (!handle.isDone)
    {
      yield return new WaitForSeconds(0.1f);
    }

    ReleaseBundleClaim();
  }

  private IEnumerator LoadAsyncRoutine<T>(string name, BundleResourceHandle<T> handle) where T : UnityEngine.Object
  {
    DefaultResourceHandle<AssetBundle> bundleHandle = GetBundleAsync();

    while (!bundleHandle.isDone)
    {
      yield return new WaitForSeconds(0.05f);
    }

    if (bundleHandle.Resource == null)
    {
      ReleaseBundleClaim();
      yield break;
    }

    handle.Request = bundleHandle.Resource.LoadAssetAsync(name, typeof(T));

    yield return handle.Request;

    ReleaseBundleClaim();
  }
}
