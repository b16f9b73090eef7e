/*
 * Game state machine that registers the two asset-cache states and the loading state at
 * initialization.
 */
using UnityEngine;

public class WGameMachine : WStateMachine
{
	public WGameMachine() : base()
	{

    }

    public override void Initialize()
    {
        base.Initialize();
        this.RegistState(new WPackAssetsCacheState(this));
        this.RegistState(new WCDNAssetsCacheState(this));
        this.RegistState(new WLoadingState(this));
    }
}
