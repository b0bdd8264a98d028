namespace JalraRia.SybeRel.AnimNotifyEditor
{
    /// <summary>
    /// Copies the raw properties of a notify, of a conditional's child or of its condition to a
    /// string, and back onto another one.
    /// </summary>
    public interface IPropertySerializer
    {
        string Serialize(object target);
        void Deserialize(string data, object target);
    }
}
