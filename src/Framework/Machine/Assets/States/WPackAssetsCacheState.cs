/*
 * Caches bundles from the pack asset root path in the configuration, keeping the base class's
 * retry limit.
 */
using UnityEngine;

public sealed class WPackAssetsCacheState : WAssetsCacheState
{
    public WPackAssetsCacheState(WGameMachine machine) : base(machine)
    {

    }

    protected override string _assets_root
    {
        get
        {
            return WEntry.instance.config.pack_asset_root_path;
        }
    }
}
