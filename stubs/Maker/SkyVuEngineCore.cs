// Replacement for the maker's SkyVu library: SkyVu.SkyVuEngine.Core, the patch description and resource handles that the asset-bundle code uses.
using UnityEngine;

namespace SkyVu.SkyVuEngine.Core
{
    /// <summary>One downloadable content patch: where its bundle is and which version it is (the cache key).</summary>
    public class SkyVuPatch
    {
        public string DownloadURL { get; set; }
        public int Version { get; set; }
    }

    /// <summary>A resource that may still be loading.</summary>
    public abstract class ResourceHandle<T> where T : class
    {
        public virtual T Resource { get; set; }
        public virtual bool isDone { get; set; }
    }

    /// <summary>A handle that its owner fills in and marks done by hand.</summary>
    public class DefaultResourceHandle<T> : ResourceHandle<T> where T : class
    {
    }

    /// <summary>A handle backed by an asset-bundle load request: done when the request is, holding its asset.</summary>
    public class BundleResourceHandle<T> : ResourceHandle<T> where T : class
    {
        public AssetBundleRequest Request { get; set; }

        public override bool isDone
        {
            get { return Request != null && Request.isDone; }
        }

        public override T Resource
        {
            get { return Request != null ? Request.asset as T : null; }
        }
    }
}
