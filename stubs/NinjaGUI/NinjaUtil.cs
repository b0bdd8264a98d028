// Stand-in of the in-house framework NinjaGUI: its utility extensions.
using System.Text;

namespace NinjaUtil
{
    public static class StringBuilderExtensions
    {
        public static StringBuilder AppendLineFormat(this StringBuilder builder, string format, params object[] args)
        {
            return builder.AppendFormat(format, args).AppendLine();
        }
    }
}
