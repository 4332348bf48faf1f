/*
 * Selects which Unity component, SpriteRenderer or TextMesh, a behaviour works on.
 */
using UnityEngine;

namespace Assets.Scripts.com.dravazo.framewok.components.behaviours
{
    public enum EnumNB_AI_Components
    {

        CP_SpriteRenderer,

        CP_TextMesh
    }

}
