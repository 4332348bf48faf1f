/*
 * Pop-up windows a scene can open, with None as zero meaning no pop-up is open.
 */
using UnityEngine;

namespace Assets.Scripts.com.game.scenes
{
    public enum NEnum_PopUps
    {

        None = 0,

        Messages,

        MessageDetail,

        ScorePoints,

        ScorePointsDetails,

        Gifts,

        Tips,

        Videos,

        Notifications
    }

}
