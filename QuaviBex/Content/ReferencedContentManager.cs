using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework.Content;
using QuaviBex.Extensions;

namespace QuaviBex.Content
{
    /// <summary>
    /// Routes asset loads across several content source folders under baseDir, each served by its
    /// own ContentProvider. An asset name must begin with a source folder name, matched
    /// case-insensitively. That prefix is stripped before the rest is passed to the provider.
    /// Unload, update checks and a memory report also fan out over the same providers.
    /// </summary>
    public class ReferencedContentManager : ContentManager
    {
        readonly KeyValuePair<string, ContentProvider>[] contentProviders;

        public ReferencedContentManager(IServiceProvider serviceProvider, string baseDir, IEnumerable<string> contentProjects) : base(serviceProvider, baseDir)
        {
            //mimic the way the pipeline tool works to sort the content source directories based on how they will be called.
            contentProviders = contentProjects.OrderByDescending(s => s.Length).Select(source => 
                new KeyValuePair<string, ContentProvider>(source, new ContentProvider(serviceProvider, Path.Combine(baseDir, source)))).ToArray();
        }

        public override T Load<T>(string assetName)
        {
            int provider = FindContentProvider(assetName);
            // Only the prefix length is cut off, so "Content/foo" reaches its provider as "/foo".
            assetName = assetName.Substring(contentProviders[provider].Key.Length);
            return contentProviders[provider].Value.Load<T>(assetName);
        }

        public AssetHandle<T> LoadSwapable<T>(string assetName)
        {
            int provider = FindContentProvider(assetName);
            assetName = assetName.Substring(contentProviders[provider].Key.Length);
            return contentProviders[provider].Value.LoadSwapable<T>(assetName);
        }

        public override void Unload()
        {
            // Each provider unloads before the base manager does.
            contentProviders.Foreach(c => c.Value.Unload());
            base.Unload();
        }

        int FindContentProvider(string assetName)
        {
            for (var i = 0; i < contentProviders.Length; ++i)
            {
                if (assetName.StartsWith(contentProviders[i].Key, StringComparison.InvariantCultureIgnoreCase))
                    return i;
            }
            // A name that matches no source prefix raises ContentLoadException.
            throw new ContentLoadException(string.Format("Could not find content provider for '{0}'", assetName));
        }

        public void CheckForUpdates(string name)
        {
            var provider = FindContentProvider(name + "/");
            contentProviders[provider].Value.CheckForUpdates();
        }

        public string GetMemoryUsage()
        {
            // Sizes from all providers are keyed by source folder joined with the asset path.
            // ToDictionary throws if two entries produce the same path, and Max throws
            // InvalidOperationException when no sizes are recorded at all.
            var combined = contentProviders.SelectMany(p => p.Value.assetSizes.Select(a => new KeyValuePair<string, ulong>(Path.Combine(p.Key, a.Key.TrimStart('/', '\\')), a.Value)));
            var sizesByPath = combined.ToDictionary(s => s.Key, s => s.Value);
            var sb = new StringBuilder();
            //align the output
            var maxLength = sizesByPath.Max(s => s.Key.Length);
            foreach (var file in sizesByPath.OrderByDescending(k => k.Value))
            {
                sb.Append(file.Key);
                // Each path is padded to maxLength + 1 so the sizes line up; with a longest path
                // of 20 characters, a 15-character path gets 6 spaces.
                sb.Append(string.Join(string.Empty, Enumerable.Repeat(" ", maxLength - file.Key.Length + 1)));

                sb.AppendLine(FormatByteCount(file.Value));
            }
            return sb.ToString();
        }

        string FormatByteCount(ulong count)
        {
            // The thresholds are strict, so exactly 1024 prints "1024 Bytes", while 1536 prints
            // "1.50 KB".
            if (count > 1024UL * 1024 * 1024)
                return string.Format("{0:f2} GB", count / (1024.0 * 1024 * 1024));
            if (count > 1024 * 1024)
                return string.Format("{0:f2} MB", count / (1024.0 * 1024));
            if (count > 1024)
                return string.Format("{0:f2} KB", count / (1024.0));
            return string.Format("{0} Bytes", count);
        }
    }
}
