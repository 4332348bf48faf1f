/*
 * Kinds of notification: event, text, notice, gift, email, video or tip.
 */
using UnityEngine;

namespace Assets.Scripts.com.game.scenes
{
    public enum NEnum_NotificationType
    {
        Event, 

        Text,

        Notice,

        Gift,

        Email,

        Video,

        Tip,

    }

}
