/*
 * Loader states: none, fading in, or fading out, with None first.
 */
using UnityEngine;

namespace Assets.Scripts.com.game.scenes
{
    public enum EnumNLoaderState
    {

        None,

        FadeIn,
 
        FadeOut
    
    }

}
