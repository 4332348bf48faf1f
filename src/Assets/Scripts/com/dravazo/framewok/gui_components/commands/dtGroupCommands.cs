/*
 * Collects parsed text-command names as a list of small records, and each record notes whether its
 * command takes properties.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Assets.Scripts.com.dravazo.framewok.gui_components.commands {
	public class dtGroupCommands {
		private List<dtSingleCommand> mSingleCommands;

		public dtGroupCommands () {
			mSingleCommands = new List<dtSingleCommand>();
		}

		public List<dtSingleCommand> SingleCommands {
			get { return mSingleCommands; }
		}
		
		public void SetSingleCommand (string command) {
			mSingleCommands.Add (dtSingleCommand.Set (command));
		}
	}
	
	public struct dtSingleCommand {
		private static dtSingleCommand M_Empty = new dtSingleCommand ();
		
		internal bool HasProperties;
		internal string Commnad;

		public static dtSingleCommand Empty { get { return M_Empty; } }

		/// <summary>
		/// Copies the default record and stores the name in it. Only "color" sets HasProperties to
		/// true, so "b", "i", "u" and any unknown name end up false.
		/// </summary>
		public static dtSingleCommand Set (string command) {
			dtSingleCommand sc = M_Empty;
			sc.Commnad = command;
			switch (command) {
			case "b": case "i": case "u":
				sc.HasProperties = false;
				break;
			case "color":
				sc.HasProperties = true;
				break;
			}
			return sc;
		}
	}
}
