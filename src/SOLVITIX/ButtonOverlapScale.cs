/*
 * While pressed, shows mOverlap and enlarges mGroup by 10%; Off hides mOverlap and restores scale
 * 1. Button's Init calls Off, so both fields must be assigned.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SOLVITIX
{
    public class ButtonOverlapScale : Button
    {
        [ SerializeField ]
        GameObject  mOverlap;

        [ SerializeField ]
        Transform   mGroup;

        public override void On ()
        {
            base.On ();

            mOverlap.SetActive( true );
            mGroup.localScale   = Vector3.one * 1.1f;
        }

        public override void Off ()
        {
            base.Off ();
            
            mOverlap.SetActive( false );
            mGroup.localScale   = Vector3.one;
        }
    }
}
