/*
 * Names the two animation moments that get reported: the animation reaching its end, and the
 * animation being entered.
 */
using UnityEngine;

namespace Assets.Scripts.com.dravazo.framewok.components.animation
{
    public enum NEnumAnimationState
    {

        OnAnimationEnd,


        OnAnimationEntered
    }

}
