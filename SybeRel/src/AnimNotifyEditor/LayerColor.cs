using System.Windows.Media;

namespace JalraRia.SybeRel.AnimNotifyEditor
{
    /// <summary>
    /// A layer's colour as the anim sequence stores it (ARGB), converting to and from the Color that
    /// AnimLayer shows. The sequence holds no WPF type, so it loads where PresentationCore does not.
    /// </summary>
    public struct LayerColor
    {
        public uint Argb;

        public static implicit operator Color(LayerColor color)
        {
            return Color.FromArgb((byte)(color.Argb >> 24), (byte)(color.Argb >> 16), (byte)(color.Argb >> 8), (byte)color.Argb);
        }

        public static implicit operator LayerColor(Color color)
        {
            return new LayerColor { Argb = ((uint)color.A << 24) | ((uint)color.R << 16) | ((uint)color.G << 8) | color.B };
        }
    }
}
