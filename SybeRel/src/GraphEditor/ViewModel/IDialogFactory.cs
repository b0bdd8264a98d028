using System.Collections.Generic;
using System.Windows;
using JalraRia.SybeRel.GraphEditor.Model;

namespace JalraRia.SybeRel.GraphEditor.ViewModel
{
	/// <summary>
	/// Shows the editor's dialogs; each returns whether the user agreed.
	/// </summary>
	public interface IDialogFactory
	{
		bool ShowDeleteNodesWarning(Dictionary<INode, string> nodesAndInfo);
		bool ShowOkMessageBox(string message, string title, MessageBoxImage image);
	}
}
