/*
 * Describes one object that references a sound event: its name, mine type and optional extra text.
 * Equality and hashing use only ObjectName and ExtraInfo. So two referencers that differ only in
 * mine type compare equal.
 */
using System;
namespace JalraRia.SybeRel.SoundBankMiner.Model
{
    public class ReferencerInfo
    {
        public string ObjectName { get; private set; }
        public string MineType { get; private set; }
        public string ExtraInfo { get; private set; }
        /// <summary>
        /// ExtraInfo becomes empty here; in the three-argument form, extraInfo comes before
        /// mineType.
        /// </summary>
        public ReferencerInfo(string objectName, string mineType) : this(objectName, string.Empty, mineType) { }
        public ReferencerInfo(string objectName, string extraInfo, string mineType)
        {
            this.ObjectName = objectName;
            this.ExtraInfo = extraInfo;
            this.MineType = mineType;
        }
        public override string ToString()
        {
            // For object "Door" with no extra info, this gives "Door" - "" with both parts quoted.
            return String.Format("\"{0}\" - \"{1}\"", ObjectName, ExtraInfo);
        }
        public override bool Equals(object obj)
        {
            // Returns false for null or for any object that is not a ReferencerInfo.
            if (!(obj is ReferencerInfo)) return false;
            ReferencerInfo other = (obj as ReferencerInfo);
            return String.Equals(this.ObjectName, other.ObjectName) && String.Equals(this.ExtraInfo, other.ExtraInfo);
        }
        public override int GetHashCode()
        {
            // no point me using ^ in the GetHashCode, ^ is symmetric and I think usually used for set logic
            // See http://stackoverflow.com/questions/263400/what-is-the-best-algorithm-for-an-overridden-system-object-gethashcode
            int hash = 17;
            // ObjectName and ExtraInfo must both be non-null here, or GetHashCode throws.
            hash = hash * 23 + ObjectName.GetHashCode();
            hash = hash * 23 + ExtraInfo.GetHashCode();
            return hash;
        }
    }
}
