/*
 * Pairs a scene object with its scene data so both travel as one argument.
 */
using UnityEngine;
using Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager.data;

namespace Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager
{
    public struct dtSceneManagerArguments
    {

        public NBaseScene Scene;


        public dtNScene SceneData;
    }

}
