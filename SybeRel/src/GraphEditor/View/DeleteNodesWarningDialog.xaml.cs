using JalraRia.SybeRel.GraphEditor.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace JalraRia.SybeRel.GraphEditor.View
{
    /// <summary>
    /// Interaction logic for DeleteNodesWarningDialog.xaml
    /// </summary>
    public partial class DeleteNodesWarningDialog : Window
    {
        /// <summary>
        /// Stores the nodes that are referenced and/or are referencing other nodes.
        /// </summary>
        private Dictionary<INode, String> NodesAndInfo { get; set; }

        /// <summary>
        /// Gets the names of the nodes and their corresponding reference info.
        /// </summary>
        public string ReferencedObjectsText 
        { 
            get 
            {
                StringBuilder result = new StringBuilder();
                // Each entry is written as a blank line, "*** " and the node name, then its
                // reference info on the next line.
                NodesAndInfo.Keys.ToList().ForEach(delegate(INode node)
                    {
                        result.AppendFormat("{0}*** {1}{0}{2}", Environment.NewLine, node.FriendlyName, NodesAndInfo[node]);
                    });
     
                return result.ToString(); 
            } 
        }

        /// <summary>
        /// Constructor. Stores the nodes that are referenced and/or are referencing other nodes locally.
        /// </summary>
        public DeleteNodesWarningDialog(Dictionary<INode, String> nodesAndInfo)
        {
            // The dictionary is copied, so later changes to the caller's dictionary do not affect
            // the text shown.
            NodesAndInfo = new Dictionary<INode, String>(nodesAndInfo);
            InitializeComponent();
        }

        private void YesButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult to true tells ShowDialog the user confirmed the delete; closing
            // by any other means leaves it unset.
            DialogResult = true;
            Close();
        }
    }
}
