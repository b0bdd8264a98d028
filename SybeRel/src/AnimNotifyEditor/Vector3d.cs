using System.Globalization;

namespace JalraRia.SybeRel.AnimNotifyEditor
{
    /// <summary>
    /// A camera position or rotation. ToString gives "X,Y,Z", which the string constructor reads
    /// back, so it can be kept in the settings.
    /// </summary>
    public struct Vector3d
    {
        public float X { get; set; }
        public float Y { get; set; }
        public float Z { get; set; }

        public Vector3d(string value)
            : this()
        {
            string[] parts = value.Split(',');
            X = float.Parse(parts[0], CultureInfo.InvariantCulture);
            Y = float.Parse(parts[1], CultureInfo.InvariantCulture);
            Z = float.Parse(parts[2], CultureInfo.InvariantCulture);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0:R},{1:R},{2:R}", X, Y, Z);
        }
    }
}
