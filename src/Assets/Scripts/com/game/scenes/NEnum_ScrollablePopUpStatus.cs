/*
 * Scrollable pop-up touch states, from None through waiting for a touch to scrolling.
 */
using UnityEngine;

namespace Assets.Scripts.com.game.scenes
{
    public enum NEnum_ScrollablePopUpStatus
    {

        None = 0,
        
        WaitingForTouch, 

        Touched,

        DecidingTouchPurpose,

        Scrolling

    }

}
