/*
 * Internal contract exposing an asset's name, the asset as an untyped object and its last write
 * time.
 */
using System;

namespace QuaviBex.Content
{
    interface IAssetHandle
    {
        string Name { get; }
        object Asset { get; }
        DateTime LastWriteTime { get; }
    }
}
