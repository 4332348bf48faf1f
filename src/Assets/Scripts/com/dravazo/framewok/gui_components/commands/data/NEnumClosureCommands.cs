/*
 * Closure command stages: none, begin, end of start closure, begin and end of finish closure.
 */
using UnityEngine;

namespace Assets.Scripts.com.dravazo.framewok.gui_components.commands.data
{
    public enum NEnumClosureCommands
    {

        None,


        BeginCommand,


        EndStartClosureCommand,


        BeginFinishClosureCommand,


        EndFinishClosureCommand
    }

}
