using JalraRia.SybeRel.GraphEditor.Model;
using System.Linq;

namespace JalraRia.SybeRel.GraphEditor.ViewModel
{
    /// <summary>
    /// A factory that returns Unreal node type models.
    /// </summary>
    public class NodeTypeFactory : INodeTypeFactory
    {
        /// <summary>All node type models are retrieved from the provided editor model.</summary>
        public NodeTypeFactory(IEditor editorModel)
        {
            EditorModel = editorModel;
        }

        /// <summary>Returns the Unreal node type that is used for creating default new nodes.</summary>
        public INodeType DefaultNodeType
        {
            // First throws if no node type has exactly this name, so the editor model must always
            // supply it; the comparison is case-sensitive.
            get { return EditorModel.NodeTypes.First(x => x.Name == "NTActionGraph_NodeDef"); }
        }

        /// <summary>Gets the editor model to use for retrieving node type models.</summary>
        public IEditor EditorModel { get; private set; }
    }
}
