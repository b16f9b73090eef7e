/*
 * Challenge entry type used by ChallengeMgr for every queued challenge, adding nothing to
 * ChallengeBase.
 */
using UnityEngine;
public class LineChallenge : ChallengeBase
{
    public LineChallenge(int rowDataID, EGameType eGameType, EGameMode eGameMode) : base(rowDataID, eGameType, eGameMode)
    {
    }
}
