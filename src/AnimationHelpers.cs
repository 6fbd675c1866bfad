using UnityEngine;

public class AnimationHelpers
{
    public static AnimationState FindAnimationState(Animation AnimationComp, string AnimStateName)
    {
        AnimationState AnimState = null;

        if ( AnimationComp )
        {
            // The indexer gives null when no state has this name, so callers must check the
            // result.
            AnimState = AnimationComp[AnimStateName];
        }
        else
        {
            Debug.LogWarning("Invalid Animation component passed for FindAnimationState, AnimStateName (" + AnimStateName + ")");
        }

        return AnimState;
    }

    public static AnimationState FindAnimationState(Animation AnimationComp, string AnimStateName, bool LogWarningIfNoStateFound)
    {
        AnimationState AnimState = FindAnimationState(AnimationComp, AnimStateName);

        // A null component was already warned about by the first overload, so only a missing state
        // is reported here, and only when asked for.
        if ( LogWarningIfNoStateFound && AnimState == null && AnimationComp!=null )
        {
            Debug.LogWarning("Unable to link to AnimationState with AnimStateName: (" + AnimStateName + ") for GO " + AnimationComp.name);
        }

        return AnimState;
    }
}
