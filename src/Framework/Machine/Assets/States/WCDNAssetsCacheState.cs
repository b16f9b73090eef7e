/*
 * Caches bundles from the server asset root in the configuration; in Request update mode the retry
 * limit becomes 999999999, so failed bundles keep being retried rather than dropped.
 */
using UnityEngine;

public sealed class WCDNAssetsCacheState : WAssetsCacheState
{
    public WCDNAssetsCacheState(WGameMachine machine) : base(machine)
    {

    }

    protected override string _assets_root
    {
        get
        {
            return WEntry.instance.config.server_asset_root_path;
        }
    }

    protected override int _retry_max_count
    {
        get
        {
            if (WEntry.instance.config.assets_update_mode == EAssetsUpdateMode.Request)
            {
                return 999999999;
            }
            return base._retry_max_count;
        }
    }
}
