/*
 * Loads content through the base ContentManager reader but keeps its own cache keyed by asset name
 * and records each asset's memory size. It also tracks the disposable objects the reader reports
 * so that a full Unload can dispose them. Swappable handles remember their file's write time, and
 * CheckForUpdates reloads any handle whose .xnb file on disk is newer, then raises that handle's
 * Changed event.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Content;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;

namespace QuaviBex.Content
{
	public class ContentProvider : ContentManager
	{
		private readonly Dictionary<string, object> assets = new Dictionary<string, object>();
		private readonly List<IDisposable> disposableAssets = new List<IDisposable>();
		private readonly Dictionary<string, AssetHandle> handles = new Dictionary<string, AssetHandle>();
		internal Dictionary<string, ulong> assetSizes = new Dictionary<string, ulong>();

		public ContentProvider(IServiceProvider serviceProvider, string rootDirectory)
			: base(serviceProvider, rootDirectory)
		{
		}

		public override T Load<T>(string name)
		{
			lock (assets)
			{
				// Backslashes become forward slashes, so "a\\b" and "a/b" share one cache entry.
				name = name.Replace("\\", "/");
				if (assets.ContainsKey(name))
				{
					return (T)assets[name];
				}

				var asset = ReadAsset<T>(name, RecordDisposableAsset);
				// Unload(name) leaves the size entry in place, so a later reload overwrites it
				// instead of adding a duplicate key.
				if (assetSizes.ContainsKey(name))
				{
					assetSizes[name] = GetAssetSize(asset);
				}
				else
				{
					assetSizes.Add(name, GetAssetSize(asset));
				}
				assets.Add(name, asset);

				if (asset is GraphicsResource)
				{
					// Graphics resources are great for debugging. Set the name so it's easy
					// to identify them.
					(asset as GraphicsResource).Name = name;
				}

				return asset;
			}
		}

		private ulong GetAssetSize(object asset)
		{
			if (asset is Texture2D)
			{
				var texture = asset as Texture2D;
				return texture.CalculateMemoryUsage();
			}
			if (asset is ISizableResource)
			{
				return (asset as ISizableResource).GetMemoryUsage();
			}
			return 0;
		}

		public void Unload(string name)
		{
			lock (assets)
			{
				if (!assets.ContainsKey(name))
				{
					return;
				}

				assets.Remove(name);
			}
		}

		public void Unload<T>(T asset)
		{
			lock (assets)
			{
				// Entries are matched by reference. When nothing matches, FirstOrDefault yields a
				// default pair whose Value is null, and the method returns without change.
				var entry = assets.FirstOrDefault(e => e.Value == (object)asset);
				if (entry.Value == null)
				{
					return;
				}

				var disposable = entry.Value as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
					disposableAssets.Remove(disposable);
				}
				assets.Remove(entry.Key);
			}
		}

		public override void Unload()
		{
			base.Unload();

			lock (assets)
			{
				foreach (var asset in disposableAssets)
				{
					asset.Dispose();
				}
				assets.Clear();
				assetSizes.Clear();
				disposableAssets.Clear();
				handles.Clear();
			}
		}

		public AssetHandle<T> LoadSwapable<T>(string name)
		{
			lock (assets)
			{
				AssetHandle<T> handle;
				if (handles.ContainsKey(name))
				{
					handle = (AssetHandle<T>)handles[name];
				}
				else
				{
					handle = new AssetHandle<T>(name);
					// The write time is captured before the first load, so CheckForUpdates reloads
					// only files written after that moment.
					handle.LastWriteTime = File.GetLastWriteTime(GetAssetPath(name));
					handle.Load(this);
					handles.Add(name, handle);
				}
				return handle;
			}
		}

		private void RecordDisposableAsset(IDisposable obj)
		{
			disposableAssets.Add(obj);
		}

		public void CheckForUpdates()
		{
			// Each file is checked, since in-place rewrites and subfolder changes do not update the
			// root directory's own write time.
			foreach (var handle in handles)
			{
				var fileWriteTime = File.GetLastWriteTime(GetAssetPath(handle.Key));
				if (fileWriteTime > handle.Value.LastWriteTime)
				{
					// Removing the cached entry first makes the following Load read the file again
					// instead of returning the cached object.
					this.Unload(handle.Key.Replace("\\", "/"));
					handle.Value.Load(this);
					handle.Value.LastWriteTime = fileWriteTime;
					handle.Value.InvokeChanged(new EventArgs());
				}
			}
		}

		private string GetAssetPath(string name)
		{
			// For example, root "Content" and name "ui/font" give "Content/ui/font.xnb" where the
			// separator is '/'.
			return this.RootDirectory + Path.DirectorySeparatorChar + name + ".xnb";
		}
	}
}
