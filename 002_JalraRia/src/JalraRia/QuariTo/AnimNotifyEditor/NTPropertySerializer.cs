using JalraRia.SybeRel.AnimNotifyEditor;

namespace JalraRia.QuariTo.AnimNotifyEditor
{
    internal class NTPropertySerializer : IPropertySerializer
    {
        public NTPropertySerializer()
        {
        }
    }
}
