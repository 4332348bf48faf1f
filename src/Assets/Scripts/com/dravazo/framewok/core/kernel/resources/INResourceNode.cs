/*
 * Contract for one loadable resource: its file name, path, resource kind, owning scene group and
 * loaded object, filled by Load(path) and released by Free, plus flags for immediate destruction
 * and surviving scene loads.
 */
using UnityEngine;

namespace Assets.Scripts.com.dravazo.framewok.core.kernel.resources
{
    public interface INResourceNode
    {

        bool DestroyImmediatly { get; }

        bool DontDestroyOnLoad { get; }

        string FileName { get; }

        string Path { get; }

        Assets.Scripts.com.dravazo.framewok.core.kernel.resources.data.EnumNResource ResourceType { get; }

        NSceneResourceGroup Parent { get; }

        Object ResourceObject { get; }

        void Load(string path);

        void Free();

    }

}
